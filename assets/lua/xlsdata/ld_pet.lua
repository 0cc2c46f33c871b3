-- ld_pet: pets (DataPet; no screen uses it).
LuaData_pet = CreateXlsTable(
    { "id", "name", "quality", "level", "level_max", "skill_1", "skill_2", "upgrade", "C2d_image", "next_id" },
    {
        { 1, "小狗", 1, 1, 2, 20000, 21000, 100, 1, 2 },
        { 2, "小狗", 1, 2, 2, 20001, 21001, 200, 1, 0 },
    })

RegisterLuaData("xlsdata/ld_pet", { LuaData_pet = LuaData_pet })
