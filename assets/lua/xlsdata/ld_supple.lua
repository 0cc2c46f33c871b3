-- ld_supple: supplies sold before an endless run. Type 1 = diamonds, 2 = coins; mom = price.
LuaData_supple = CreateXlsTable(
    { "id", "name", "itemid", "image", "explain", "num", "Type", "mom" },
    {
        { 1, "生命药水", 70006, 70006, "恢复30点生命", 1, 2, 300 },
        { 2, "冲刺", 70010, 70010, "向前冲刺3秒", 1, 2, 300 },
        { 3, "护盾", 70022, 70022, "抵挡一次伤害", 1, 1, 5 },
        { 4, "超级炸弹", 70011, 70011, "清除前方障碍", 1, 1, 5 },
    })

RegisterLuaData("xlsdata/ld_supple", { LuaData_supple = LuaData_supple })
