-- ld_building: roadside scenery (image = prefab Prefabs/buildings/building_<image>); 4 is the home
-- (宅博士家) at the end of a stage.
LuaData_building = CreateXlsTable(
    { "id", "name", "image", "speed_x", "speed_y", "speed_z" },
    {
        { 1, "大树", 80001, 0, 0, 0 },
        { 2, "房子", 80002, 0, 0, 0 },
        { 3, "路灯", 80003, 0, 0, 0 },
        { 4, "宅博士家", 81000, 0, 0, 0 },
    })

RegisterLuaData("xlsdata/ld_building", { LuaData_building = LuaData_building })
