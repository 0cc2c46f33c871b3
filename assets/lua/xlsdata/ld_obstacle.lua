-- ld_obstacle: track obstacles (image = prefab Prefabs/daoju/daoju_<image>).
LuaData_obstacle = CreateXlsTable(
    { "id", "Type", "name", "image", "attack", "attackgrow", "speed_x", "speed_y", "speed_z" },
    {
        { 40000, 1, "路障", 40000, 10, 1, 0, 0, 0 },
        { 40001, 1, "木箱", 40001, 10, 1, 0, 0, 0 },
        { 40002, 2, "石墩", 40002, 15.5, 2, 0, 0, 0 },
        { 40004, 3, "深坑", 40004, 100, 0, 0, 0, 0 },
        { 40005, 4, "小车", 40005, 20, 2, 0, 0, -2.5 },
        { 40006, 5, "飞碟炸弹", 40006, 10, 1, 0, 0, 0 },
    })

RegisterLuaData("xlsdata/ld_obstacle", { LuaData_obstacle = LuaData_obstacle })
