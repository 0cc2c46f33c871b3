-- ld_monster: monsters 30xxx and the boss 31xxx. Type = DataMonster.MonsterType (1 monster, 2 boss, 3 escape,
-- 4 stay+attack, 5 stay+escape, 6 forward). image = prefab Prefabs/daoju/daoju_<image> (boss uses 41000).
-- drop = ld_drop id; its first row's drop_num (2/5/10) is the coins a kill gives.
LuaData_monster = CreateXlsTable(
    { "id", "Type", "name", "image", "HP", "attack", "hpgrow", "attackgrow", "drop", "skill1", "skill2", "skill3",
      "move_speed", "skill_speed", "lv", "scroll", "scrollgrow" },
    {
        { 30000, 1, "小怪", 30000, 10, 10, 20, 2, 100, 0, 0, 0, 0, 1.5, 1, 100, 10 },
        { 30001, 3, "逃跑怪", 30001, 80, 5, 10, 1, 101, 0, 0, 0, 0, 1.5, 1, 150, 10 },
        { 30002, 4, "炮台怪", 30002, 120, 15, 20, 2, 100, 0, 0, 0, 0, 2.5, 1, 120, 10 },
        { 30010, 6, "飞碟", 30010, 150, 10, 20, 2, 102, 0, 0, 0, 5.5, 2, 1, 200, 20 },
        { 31000, 2, "首领", 41000, 400, 20, 200, 5, 102, 0, 0, 0, 0, 3, 1, 1000, 100 },
    })

RegisterLuaData("xlsdata/ld_monster", { LuaData_monster = LuaData_monster })
