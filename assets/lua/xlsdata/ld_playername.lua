-- ld_playername: pieces of random nicknames ("" = no piece in that column on that row).
LuaData_playername = CreateXlsTable(
    { "id", "familyname", "name" },
    {
        { 1, "王", "小明" },
        { 2, "李", "大壮" },
        { 3, "张", "" },
        { 4, "", "飞飞" },
        { 5, "赵", "跑跑" },
    })

RegisterLuaData("xlsdata/ld_playername", { LuaData_playername = LuaData_playername })
