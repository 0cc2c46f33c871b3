-- ld_mission: daily tasks, grouped by Stage (task stage 1, 2; at least 3 per stage). Type =
-- DataMission.MissionType (2 coin, 3 monsters, 5 endless runs, 6 stages passed, 9 endless distance,
-- 10 items used, 12 sprints ...); data = target; reward = ld_drop id.
LuaData_mission = CreateXlsTable(
    { "id", "Type", "task", "data", "reward", "Stage" },
    {
        { 1, 2, "收集500个金币", 500, 211, 1 },
        { 2, 3, "击败10个怪物", 10, 212, 1 },
        { 3, 6, "通过1个关卡", 1, 211, 1 },
        { 4, 12, "使用1次冲刺", 1, 213, 1 },
        { 5, 5, "进行2次无尽模式", 2, 212, 2 },
        { 6, 10, "使用3个道具", 3, 213, 2 },
        { 7, 9, "无尽模式跑1000米", 1000, 211, 2 },
    })

RegisterLuaData("xlsdata/ld_mission", { LuaData_mission = LuaData_mission })
