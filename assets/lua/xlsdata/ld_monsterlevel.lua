-- ld_monsterlevel: per track grade (id = grade; 0 = pieces built before the first grade change) and stage
-- type (Type 1 stage, 2 endless, 3 boss challenge): run speed and the cycle of ten monster levels (manster1..10).
LuaData_monsterlevel = CreateXlsTable(
    { "id", "Type", "grade", "speed", "manster1", "manster2", "manster3", "manster4", "manster5",
      "manster6", "manster7", "manster8", "manster9", "manster10" },
    {
        { 0, 1, 0, 15, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 },
        { 0, 2, 0, 15, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 },
        { 0, 3, 0, 15, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 },
        { 1, 1, 1, 15, 1, 1, 1, 2, 1, 1, 2, 1, 1, 2 },
        { 1, 2, 1, 15, 1, 1, 2, 1, 2, 1, 2, 2, 1, 2 },
        { 1, 3, 1, 15, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2 },
        { 2, 1, 2, 18, 2, 2, 3, 2, 2, 3, 2, 2, 3, 3 },
        { 2, 2, 2, 18, 2, 3, 3, 2, 3, 3, 2, 3, 3, 3 },
        { 2, 3, 2, 18, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3 },
    })

RegisterLuaData("xlsdata/ld_monsterlevel", { LuaData_monsterlevel = LuaData_monsterlevel })
