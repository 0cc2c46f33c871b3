-- ld_tips: loading-screen tips.
LuaData_tips = CreateXlsTable(
    { "id", "content" },
    {
        { 1, "左右滑动可以切换跑道" },
        { 2, "向上滑动可以跳过障碍" },
        { 3, "收集金币可以升级英雄" },
    })

RegisterLuaData("xlsdata/ld_tips", { LuaData_tips = LuaData_tips })
