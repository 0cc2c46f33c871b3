-- ld_recharge: paid offers. id = payid = row number. Column order is fixed by positional readers:
-- id@0 name@1 drop@2 Type@3 price@4 discount@5 times@6 channel@7 paycode@8.
-- Type 1 = diamond offers on the pay screen (exactly four), 3 = one-click max level (id 9), 2 = other purchases.
-- channel must equal config "channel" ("default"); discount -1 = none; times = purchase limit (store pack).
LuaData_recharge = CreateXlsTable(
    { "id", "name", "drop", "Type", "price", "discount", "times", "channel", "paycode" },
    {
        { 1, "钻石x60", 301, 1, 6, -1, 0, "default", "P001" },
        { 2, "钻石x130", 302, 1, 12, 10, 0, "default", "P002" },
        { 3, "钻石x350", 303, 1, 30, 20, 0, "default", "P003" },
        { 4, "钻石x700", 304, 1, 60, -1, 0, "default", "P004" },
        { 5, "新手礼包", 501, 2, 1, -1, 0, "default", "P005" },
        { 6, "超值礼包", 502, 2, 6, -1, 0, "default", "P006" },
        { 7, "治愈侠", 602, 2, 10, -1, 0, "default", "P007" },
        { 8, "超人小队", 600, 2, 10, -1, 0, "default", "P008" },
        { 9, "一键满级", 309, 3, 6, -1, 0, "default", "P009" },
        { 10, "全部超人", 601, 2, 20, -1, 0, "default", "P010" },
        { 11, "道具礼包", 310, 2, 2, -1, 3, "default", "P011" },
    })

RegisterLuaData("xlsdata/ld_recharge", { LuaData_recharge = LuaData_recharge })
