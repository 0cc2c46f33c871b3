-- ld_achievement: achievement tiers, one chain per Type (DataAchievement.AchieveType 1..12); the smallest id of
-- a Type is its first tier, Next = following tier id or -1 for the last; data = target; reward = ld_drop id.
LuaData_achievement = CreateXlsTable(
    { "id", "Next", "Type", "task", "data", "reward" },
    {
        { 101, 102, 1, "英雄升级1次", 1, 221 },
        { 102, -1, 1, "英雄升级5次", 5, 222 },
        { 201, 202, 2, "累计收集1000金币", 1000, 221 },
        { 202, -1, 2, "累计收集10000金币", 10000, 222 },
        { 301, -1, 3, "击败1个首领", 1, 222 },
        { 401, -1, 4, "使用5个道具", 5, 221 },
        { 501, -1, 5, "冲刺5次", 5, 221 },
        { 601, -1, 6, "英雄等级上限总和达到10", 10, 222 },
        { 701, -1, 7, "获得3颗星", 3, 221 },
        { 801, -1, 8, "击败20个怪物", 20, 221 },
        { 901, -1, 9, "复活1次", 1, 221 },
        { 1001, -1, 10, "使用3次磁铁", 3, 221 },
        { 1101, -1, 11, "使用1次飞艇", 1, 221 },
        { 1201, -1, 12, "使用1次炸弹", 1, 221 },
    })

RegisterLuaData("xlsdata/ld_achievement", { LuaData_achievement = LuaData_achievement })
