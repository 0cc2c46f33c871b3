// The xlsdata tables read through the game's Data* classes, with the ids the jobs use.
using System.Collections.Generic;
using Xunit;

public class StaticDataTests
{
    [Fact]
    public void TheDataClassesReadRealRowsForTheJobsIds()
    {
        GameHost.BootLua();
        DataRole role = new DataRole(10000);
        Assert.Equal(10001, role.NextId);
        Assert.True(role.HP > 0 && role.Attack > 0);
        Assert.True(DataRole.getRolesCount() >= 3);

        DataStage stage = new DataStage(150000);
        Assert.Equal(DataStage.StageType.E_Stage, stage.SType);
        DataStageMission mission = new DataStageMission(stage.MissionId1);
        Assert.True(mission.Value > 0);
        Assert.NotEmpty(new DataDrops(mission.RewardId).Random());
        Assert.Equal(DataStage.StageType.E_Endless, new DataStage(DataStage.RandomEndlessId()).SType);

        new DataLevels(150000);
        Assert.Equal(0, DataLevels.Grade);
        Assert.True(new DataPackage(3).RewardId > 0);
        Assert.True(new DataMission(1).Value > 0);
        Assert.True(new DataAchievement(new List<int>(DataAchievement.getAllId())[0]).Value > 0);
    }

    [Fact]
    public void IdsComeAscendingAndKeyPositionsMatchTheRowValues()
    {
        GameHost.BootLua();
        object[] ids = LuaManager.callFunction("xlsdata/ld_store", "LuaData_store.getIds");
        for (int i = 1; i < ids.Length; i++) Assert.True((double)ids[i - 1] < (double)ids[i]);
        Dictionary<string, int> keys = XlsDataBase.getKeysInfo(LuaManager.callFunction("xlsdata/ld_recharge", "LuaData_recharge.getKeysInfo"));
        Assert.Equal(0, keys["id"]);
        object[] row = LuaManager.callFunction("xlsdata/ld_recharge", "LuaData_recharge.getValueByIndex", 1);
        Assert.Equal(row[keys["drop"]], LuaManager.callFunction("xlsdata/ld_recharge", "LuaData_recharge.getValueFieldByIndex", 1, "drop")[0]);
        Assert.Null(LuaManager.callFunction("xlsdata/ld_package", "LuaData_package.quickseekValue", 99999, "payid")[0]);
    }
}
