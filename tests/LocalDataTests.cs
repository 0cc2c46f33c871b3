// The player's save: Lua localdata modules saved through LocalDataManager (XML, DES) under Util.LuaPath().
using System.IO;
using LuaInterface;
using SimpleFramework;
using Xunit;
using static GameHost;

public class LocalDataTests
{
    [Fact]
    public void ACoinChangeSurvivesARestartInAnEncryptedFile()
    {
        GameHost.BootLua();
        int initCoin = Util.Int(LuaManager.callFunction("xlsdata/ld_init", "LuaData_init.seekValue", 1, "coin")[0] is LuaTable t ? t[1] : null);
        Assert.Equal(initCoin, Coins());

        LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeCoin", 250, true);
        string file = Util.LuaPath() + "localdata/localdata.lua";
        byte[] saved = File.ReadAllBytes(file);
        Assert.NotEqual((byte)'<', saved[0]);

        GameHost.BootLua(keepData: true);
        Assert.Equal(initCoin + 250, Coins());
    }

    [Fact]
    public void ArraysOfTablesAndNestedTablesRoundTripAndAMissingKeyIsReported()
    {
        GameHost.BootLua();
        
        LuaTable data = (LuaTable)LuaManager.Instance.getMgr().DoString(@"
            return { m_name = 'a', m_num = 3, m_rows = { { m_id = 1, m_v = 'x' }, { m_id = 2, m_v = 'y' } },
                     m_inner = { m_deep = 7 } }")[0];
        Assert.False(LocalDataManager.readData(data, "TestTable"));
        LocalDataManager.saveData(data, "TestTable");

        LuaTable fresh = (LuaTable)LuaManager.Instance.getMgr().DoString(@"
            return { m_name = '', m_num = 0, m_rows = { { m_id = 0, m_v = '' } }, m_inner = { m_deep = 0 }, m_new = 5 }")[0];
        Assert.True(LocalDataManager.readData(fresh, "TestTable"));
        Assert.Equal("a", fresh["m_name"]);
        Assert.Equal(3.0, fresh["m_num"]);
        LuaTable rows = (LuaTable)fresh["m_rows"];
        Assert.Equal(2, rows.Count);
        Assert.Equal("y", ((LuaTable)rows[2])["m_v"]);
        Assert.Equal(7.0, ((LuaTable)fresh["m_inner"])["m_deep"]);
        Assert.Equal(5.0, fresh["m_new"]);
    }
}
