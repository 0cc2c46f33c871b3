-- ld_const: game constants. Ids must be exactly 1..N (DataConst calls getValue(i) with a row counter).
LuaData_const = CreateXlsTable(
    { "id", "key", "value" },
    {
        { 1, "obstracle_count", 36 },
        { 2, "road_count", 8 },
        { 3, "road_width", 2.5 },
    })

RegisterLuaData("xlsdata/ld_const", { LuaData_const = LuaData_const })
