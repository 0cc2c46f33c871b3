-- ld_init: a new player's starting values (row 1).
LuaData_init = CreateXlsTable(
    { "id", "role_id", "vitmax", "Diamond", "coin", "vitality" },
    {
        { 1, 10000, 30, 100, 5000, 30 },
    })

RegisterLuaData("xlsdata/ld_init", { LuaData_init = LuaData_init })
