-- ld_item: items. Type = DataItem.ItemType (1 coin, 2 score, 3 hp, 6 sprint, 7 bomb, 8 magnet, 9 airship/rocket,
-- 10 shield, 11 relive, 12 diamond, 13 passive bonus, 14 coin bonus; 4 = stamina, no ItemType member).
-- Currency items for LocalItemList.addDrop: Type 1 -> coins (value = coins per item), Type 12 -> diamonds.
-- image = prefab Prefabs/daoju/daoju_<image> on the track and card sprite card<image>; angle_* = spin speed.
-- 70021 is the shield pickup on the track; it gives the shield of 70022, whose value is the shield's seconds.
LuaData_item = CreateXlsTable(
    { "id", "Type", "name", "value", "cd", "image", "angle_x", "angle_y", "angle_z" },
    {
        { 70000, 1, "金币", 1, 0, 70000, 0, 90, 0 },
        { 70001, 1, "金条", 20, 0, 70001, 0, 0, 0 },
        { 70002, 1, "金堆", 50, 0, 70002, 0, 0, 0 },
        { 70003, 2, "积分", 100, 0, 70003, 0, 90, 0 },
        { 70006, 3, "生命药水", 30, 5, 70006, 0, 0, 0 },
        { 70007, 12, "钻石", 1, 0, 70007, 0, 90, 0 },
        { 70010, 6, "冲刺", 3, 10, 70010, 0, 0, 0 },
        { 70011, 7, "超级炸弹", 3, 10, 70011, 0, 0, 0 },
        { 70012, 8, "磁铁", 5, 0, 70012, 0, 0, 0 },
        { 70013, 9, "火箭", 5, 0, 70013, 0, 0, 0 },
        { 70018, 14, "许愿", 2, 0, 70018, 0, 0, 0 },
        { 70021, 10, "护盾", 1, 0, 70021, 0, 0, 0 },
        { 70022, 10, "护盾", 10, 10, 70022, 0, 0, 0 },
        { 70023, 4, "体力", 1, 0, 70023, 0, 0, 0 },
        { 70025, 9, "火箭终点", 0, 0, 70025, 0, 0, 0 },
        { 70028, 11, "接力棒", 1, 0, 70028, 0, 0, 0 },
        { 70030, 14, "幸运狗", 10, 0, 70030, 0, 0, 0 },
        { 70031, 13, "积分加成", 10, 0, 70031, 0, 0, 0 },
        { 70032, 13, "攻速加成", 5, 0, 70032, 0, 0, 0 },
        { 70033, 13, "生命加成", 10, 0, 70033, 0, 0, 0 },
    })

RegisterLuaData("xlsdata/ld_item", { LuaData_item = LuaData_item })
