-- ld_store: shop goods. Type 1 = priced in diamonds, 2 = coins, 3 = real money (payid = ld_recharge id);
-- mom = price, itemid/num = what is bought. Row 1 is also the diamonds-for-coins offer of BuyCoinTip.
LuaData_store = CreateXlsTable(
    { "id", "name", "itemid", "image", "explain", "num", "Type", "mom", "payid" },
    {
        { 1, "金币", 70000, 70000, "花费钻石购买金币", 1000, 1, 10, 0 },
        { 2, "生命药水", 70006, 70006, "恢复30点生命", 1, 2, 500, 0 },
        { 3, "冲刺", 70010, 70010, "向前冲刺3秒", 1, 2, 500, 0 },
        { 4, "护盾", 70022, 70022, "抵挡一次伤害", 1, 2, 600, 0 },
        { 5, "超级炸弹", 70011, 70011, "清除前方障碍", 1, 1, 5, 0 },
        { 6, "体力", 70023, 70023, "恢复5点体力", 5, 1, 10, 0 },
        { 7, "许愿", 70018, 70018, "金币收益翻倍", 1, 1, 50, 0 },
        { 8, "接力棒", 70028, 70028, "换人接力复活", 1, 2, 1000, 0 },
        { 9, "道具礼包", 70006, 70006, "生命药水x5", 5, 3, 0, 11 },
    })

RegisterLuaData("xlsdata/ld_store", { LuaData_store = LuaData_store })
