-- ld_stage: stages. Type 1 stage (149999 = tutorial, skipped by the stage map; 150000 is what the tutorial
-- marks as passed), 2 endless, 3 boss challenge (time = seconds). lock = stars needed, BOSS = boss flag on
-- the map, weather 0..6, Pattern 1 = no attack, monster_id = the "specific monster" of stage missions.
LuaData_stage = CreateXlsTable(
    { "id", "name", "explain", "Type", "lock", "BOSS", "scene_id", "stagemission_id1", "stagemission_id2",
      "stagemission_id3", "length", "weather", "Pattern", "time", "monster_id" },
    {
        { 149999, "教学关", "跟着提示学会奔跑", 1, 0, 0, 2, 1001, 1004, 1003, 500, 0, 0, 0, 0 },
        { 150000, "第一关", "收集金币，到达宅博士家", 1, 0, 0, 1, 1001, 1004, 1003, 1000, 0, 0, 0, 0 },
        { 150001, "第二关", "击败首领，到达宅博士家", 1, 2, 1, 1, 1002, 1005, 1003, 1500, 1, 0, 0, 30000 },
        { 150002, "第三关", "收集金币，到达宅博士家", 1, 3, 0, 1, 1001, 1004, 1003, 1500, 0, 0, 0, 0 },
        { 150003, "第四关", "击败怪物，到达宅博士家", 1, 4, 0, 1, 1002, 1004, 1003, 2000, 2, 0, 0, 0 },
        { 150004, "第五关", "击败首领，到达宅博士家", 1, 6, 1, 1, 1002, 1005, 1003, 2000, 1, 0, 0, 30000 },
        { 160000, "无尽模式", "跑得越远分数越高", 2, 0, 0, 1, 2001, 2002, 2003, 5000, 2, 0, 0, 0 },
        { 170000, "首领挑战", "限时击败首领", 3, 0, 1, 1, 1005, 1006, 1004, 2000, 0, 0, 120, 0 },
    })

RegisterLuaData("xlsdata/ld_stage", { LuaData_stage = LuaData_stage })
