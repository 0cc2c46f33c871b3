-- ld_road_part: one track piece = four floor tiles (ld_road ids, 0 = gap). 2002 ends with a right turn,
-- 2003 with a left turn, 2009 is the home (end) piece.
LuaData_road_part = CreateXlsTable(
    { "id", "road_id1", "road_id2", "road_id3", "road_id4" },
    {
        { 1001, 110001, 110001, 110001, 110001 },
        { 1002, 110002, 110002, 110002, 110002 },
        { 2001, 110001, 110002, 110001, 110002 },
        { 2002, 110001, 110001, 110001, 110011 },
        { 2003, 110002, 110002, 110002, 110012 },
        { 2009, 110001, 110001, 110013, 110013 },
    })

RegisterLuaData("xlsdata/ld_road_part", { LuaData_road_part = LuaData_road_part })
