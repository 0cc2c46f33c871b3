-- ld_building_part: scenery sets; per row the distance (1..obstracle_count) and the ld_building id on the
-- left / middle / right (0 = none).
LuaData_building_part = CreateXlsTable(
    { "id", "distance", "left", "middle", "right" },
    {
        { 10, 1, 1, 0, 2 },
        { 10, 12, 3, 0, 3 },
        { 10, 24, 2, 0, 1 },
        { 11, 6, 3, 0, 1 },
        { 11, 18, 1, 0, 3 },
        { 11, 30, 2, 0, 2 },
        { 12, 6, 1, 0, 1 },
        { 12, 30, 0, 4, 0 },
    })

RegisterLuaData("xlsdata/ld_building_part", { LuaData_building_part = LuaData_building_part })
