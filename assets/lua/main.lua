-- main: run by LuaLoader.CopyLua (DoFile("main")) after filelist and config/config.
-- Defines RegisterLuaData and the bare helpers C# calls on module "main", then loads every other
-- script of FileList in order and reads the saved local data.

-- Registers a module for C#: LuaManager.Instance[moduleName] gets a LuaData holding each table of
-- `tables` (getTable(name)) and each of its functions under "Table.func"; bareFunctions go in under
-- their own names.
function RegisterLuaData(moduleName, tables, bareFunctions)
    local d = LuaData.New(moduleName)
    for tableName, tbl in pairs(tables or {}) do
        d:setTable(tableName, tbl)
        for k, v in pairs(tbl) do
            if type(v) == "function" then
                d:setFunction(tableName .. "." .. k, v)
            end
        end
    end
    for name, fn in pairs(bareFunctions or {}) do
        d:setFunction(name, fn)
    end
    LuaManager.Instance:set_Item(moduleName, d)
    return d
end

local function getTableArrayCount(t)
    return #t
end

local function CloneSimpleTable(t)
    if type(t) ~= "table" then return t end
    local c = {}
    for k, v in pairs(t) do c[k] = CloneSimpleTable(v) end
    return c
end

local function NewTable()
    return {}
end

-- the live config table (config/config); C# writes bGiftUI into it
local function getConfigTable()
    return Config
end

RegisterLuaData("main", {}, {
    getTableArrayCount = getTableArrayCount,
    CloneSimpleTable = CloneSimpleTable,
    NewTable = NewTable,
    getConfigTable = getConfigTable,
})

-- load every other script, in FileList order
local notLoaded = { ["filelist"] = true, ["config/config"] = true, ["main"] = true }
for i = 1, #FileList do
    local path = FileList[i]
    -- a module already registered (e.g. the loading screen DoFile'd by its ObjectBase) is not run again
    if not notLoaded[path] and LuaManager.Instance:get_Item(path) == nil then
        local ok, err = pcall(require, path)
        if not ok then
            print("main: loading " .. path .. " failed: " .. tostring(err))
        end
    end
end

-- start of game: each local data module reads its save, if there is one
local localData = {
    "LocalSystemData", "LocalBillInfo", "LocalPlayerInfo", "LocalRoleList", "LocalItemList",
    "LocalGuideInfo", "LocalDailyTask", "LocalTaskData", "LocalAchievementData", "LocalStageData",
}
for _, name in ipairs(localData) do
    local t = _G[name]
    if t ~= nil and t.readData ~= nil then
        local ok, err = pcall(t.readData)
        if not ok then
            print("main: reading " .. name .. " failed: " .. tostring(err))
        end
    end
end

print("main: " .. #FileList .. " scripts listed, Lua ready")
