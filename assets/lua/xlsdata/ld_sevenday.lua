-- ld_sevenday: the seven sign-in days, ids 1..7 in day order; reward = ld_drop id.
LuaData_sevenday = CreateXlsTable(
    { "id", "reward", "itemnum", "name" },
    {
        { 1, 201, 500, "金币" },
        { 2, 202, 2, "生命药水" },
        { 3, 203, 1000, "金币" },
        { 4, 204, 2, "冲刺" },
        { 5, 205, 10, "钻石" },
        { 6, 206, 2, "护盾" },
        { 7, 207, 30, "钻石" },
    })

RegisterLuaData("xlsdata/ld_sevenday", { LuaData_sevenday = LuaData_sevenday })
