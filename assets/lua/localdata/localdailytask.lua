-- localdata/localdailytask: the counters daily tasks are measured by, saved under "LocalDailyTask".
-- Names = the C# LocalDailyTask fields; MissionType 13 (E_BombCount) reads m_hpCount.

local function num(v) return tonumber(v) or 0 end

local COUNTERS = {
    "m_endlessScore", "m_coin", "m_monsterNum", "m_bossNum", "m_endlessCount", "m_stagePassNum",
    "m_roleLevelUpCount", "m_itemBuyCount", "m_endlessDistance", "m_itemUseCount", "m_reliveCount",
    "m_sprintCount", "m_hpCount", "m_airshipCount", "m_noharmStageNum",
}

LocalDailyTask = {}
for _, name in ipairs(COUNTERS) do LocalDailyTask[name] = 0 end

local SAVE_NAME = "LocalDailyTask"

function LocalDailyTask.Save()
    LocalDataManager.saveData(LocalDailyTask, SAVE_NAME)
end

function LocalDailyTask.readData()
    if not LocalDataManager.haveKey(SAVE_NAME) then return false end
    return LocalDataManager.readData(LocalDailyTask, SAVE_NAME)
end

function LocalDailyTask.ResetData()
    for _, name in ipairs(COUNTERS) do LocalDailyTask[name] = 0 end
    LocalDailyTask.Save()
end

-- adds amount to a counter
function LocalDailyTask.setValue(name, amount)
    if type(LocalDailyTask[name]) == "function" then return end
    LocalDailyTask[name] = num(LocalDailyTask[name]) + num(amount)
    LocalDailyTask.Save()
end

function LocalDailyTask.getValue(name)
    local v = LocalDailyTask[name]
    if type(v) == "function" then return 0 end
    return num(v)
end

RegisterLuaData("localdata/localdailytask", { LocalDailyTask = LocalDailyTask })
