-- ld_ranking: weekly rank reward bands; id = highest rank of the band (ascending), drop (position 1) = ld_drop id.
LuaData_ranking = CreateXlsTable(
    { "id", "drop", "name" },
    {
        { 1, 241, "第1名" },
        { 3, 242, "第2-3名" },
        { 10, 243, "第4-10名" },
        { 100, 244, "第11-100名" },
    })

RegisterLuaData("xlsdata/ld_ranking", { LuaData_ranking = LuaData_ranking })
