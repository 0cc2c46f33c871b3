-- ld_road: floor tiles (image = prefab Prefabs/newroad/ground_<image>). A road part whose LAST tile is
-- 110011 turns the track right (+90) after it, 110012 turns it left (-90).
LuaData_road = CreateXlsTable(
    { "id", "name", "image" },
    {
        { 110001, "直道", 110001 },
        { 110002, "直道2", 110002 },
        { 110011, "右转弯", 110011 },
        { 110012, "左转弯", 110012 },
        { 110013, "终点路", 110013 },
    })

RegisterLuaData("xlsdata/ld_road", { LuaData_road = LuaData_road })
