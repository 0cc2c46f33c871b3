// The player's save: Lua localdata modules saved through LocalDataManager (XML, DES) under Util.LuaPath().
using System.Collections;
using System.IO;
using System.Reflection;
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
        // seekValue's first result is a table whose element 1 holds the value. Any other result
        // hands null to Util.Int.
        int initCoin = Util.Int(LuaManager.callFunction("xlsdata/ld_init", "LuaData_init.seekValue", 1, "coin")[0] is LuaTable t ? t[1] : null);
        Assert.Equal(initCoin, Coins());

        LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.ChangeCoin", 250, true);
        string file = Util.LuaPath() + "localdata/localdata.lua";
        byte[] saved = File.ReadAllBytes(file);
        // A plain XML save would begin with '<', so this first byte shows the file is not stored
        // as plain text.
        Assert.NotEqual((byte)'<', saved[0]);

        // keepData reboots Lua on the same file, and the 250 coins must come back from it.
        GameHost.BootLua(keepData: true);
        Assert.Equal(initCoin + 250, Coins());
    }

    [Fact]
    public void ArraysOfTablesAndNestedTablesRoundTripAndAMissingKeyIsReported()
    {
        GameHost.BootLua();
        
        // DoString returns an array whose first element is the Lua table.
        LuaTable data = (LuaTable)LuaManager.Instance.getMgr().DoString(@"
            return { m_name = 'a', m_num = 3, m_rows = { { m_id = 1, m_v = 'x' }, { m_id = 2, m_v = 'y' } },
                     m_inner = { m_deep = 7 } }")[0];
        // readData returns false while nothing has been saved under the key.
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

    [Fact]
    public void ArraysOfNumbersAndStringsRoundTrip()
    {
        GameHost.BootLua();
        LuaTable data = (LuaTable)LuaManager.Instance.getMgr().DoString(@"
            return { m_ids = { 3, 5, 8 }, m_names = { 'a', '', 'c' }, m_rows = { { m_list = { 1.5, 2 } } } }")[0];
        LocalDataManager.saveData(data, "TestArrays");

        LuaTable fresh = (LuaTable)LuaManager.Instance.getMgr().DoString(@"
            return { m_ids = { 0 }, m_names = { '' }, m_rows = { { m_list = { 0 } } } }")[0];
        Assert.True(LocalDataManager.readData(fresh, "TestArrays"));
        LuaTable ids = (LuaTable)fresh["m_ids"];
        Assert.Equal(3, ids.Count);
        Assert.Equal(8.0, ids[3]);
        LuaTable names = (LuaTable)fresh["m_names"];
        Assert.Equal(3, names.Count);
        Assert.Equal("", names[2]);
        Assert.Equal("c", names[3]);
        LuaTable list = (LuaTable)((LuaTable)((LuaTable)fresh["m_rows"])[1])["m_list"];
        Assert.Equal(1.5, list[1]);
        Assert.Equal(2.0, list[2]);
    }

    [Fact]
    public void AnEmptyNumberListReadsBackEmpty()
    {
        // The two private converters are reached through reflection. An empty list must read back
        // empty rather than as one item; "1|2" shows the pipe-separated form.
        MethodInfo read = typeof(LocalDataBase).GetMethod("StringToObject", BindingFlags.NonPublic | BindingFlags.Instance);
        MethodInfo write = typeof(LocalDataBase).GetMethod("ArrayListToString", BindingFlags.NonPublic | BindingFlags.Instance);
        LocalDataBase item = new LocalDataBase();
        string saved = (string)write.Invoke(item, new object[] { new ArrayList() });
        Assert.Empty((ArrayList)read.Invoke(item, new object[] { "ArrayList_Int32", saved }));
        Assert.Equal(new ArrayList { 1, 2 }, (ArrayList)read.Invoke(item, new object[] { "ArrayList_Int32", "1|2" }));
    }
}
