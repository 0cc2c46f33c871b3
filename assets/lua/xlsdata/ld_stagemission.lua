-- ld_stagemission: in-run stage goals. Type = DataStageMission.StageMissionType (1 score, 2 coin, 3 monsters,
-- 4 bosses, 9 arrive home, 16 kill boss in time ...); data = target; reward = ld_drop id.
-- 2001-2003: the endless stage's score tiers (Settlement ranks by mission 1's type against 1/2/3's data).
LuaData_stagemission = CreateXlsTable(
    { "id", "Type", "task", "data", "reward" },
    {
        { 1001, 2, "收集100个金币", 100, 231 },
        { 1002, 1, "积分达到5000", 5000, 232 },
        { 1003, 9, "到达宅博士家", 1, 233 },
        { 1004, 3, "击败5个怪物", 5, 231 },
        { 1005, 4, "击败1个首领", 1, 232 },
        { 1006, 16, "60秒内击败首领", 60, 233 },
        { 2001, 1, "积分达到1000", 1000, 231 },
        { 2002, 1, "积分达到5000", 5000, 232 },
        { 2003, 1, "积分达到10000", 10000, 233 },
    })

RegisterLuaData("xlsdata/ld_stagemission", { LuaData_stagemission = LuaData_stagemission })
