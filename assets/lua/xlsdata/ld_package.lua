-- ld_package: gift packs. Type 2 = shown in sequence by the gift screen (1, 2), 3 = super-team role packs
-- (3, 4), 1 = a single pack outside the sequence: role unlock (id = the level-1 role id, looked up with
-- quickseekValue(roleId, "payid")) or 5, the guide's free pack (price 0, opened at the mianfeilibao step).
-- drop = ld_drop id; valuetype 1 diamonds / 2 coins for price; payid = ld_recharge id (-1 = none).
LuaData_package = CreateXlsTable(
    { "id", "Type", "name", "explain", "drop", "valuetype", "value", "price", "payid" },
    {
        { 1, 2, "新手礼包", "金币和道具大礼包", 501, 1, 0, 1, 5 },
        { 2, 2, "超值礼包", "钻石和稀有道具", 502, 1, 0, 6, 6 },
        { 5, 1, "免费礼包", "免费领取金币和冲刺", 503, 1, 0, 0, -1 },
        { 3, 3, "超人小队", "获得红盾侠和治愈侠", 600, 1, 0, 10, 8 },
        { 4, 3, "全部超人", "获得全部英雄", 601, 1, 0, 20, 10 },
        { 10020, 1, "治愈侠", "解锁治愈侠", 602, 1, 0, 10, 7 },
    })

RegisterLuaData("xlsdata/ld_package", { LuaData_package = LuaData_package })
