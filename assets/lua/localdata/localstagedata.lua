-- localdata/localstagedata: the normal stages passed, saved under "LocalStageData".
-- m_stages = 1-based array, one row per stage passed in pass order: { m_stageId, m_stageStar (0..3),
-- m_reward1..3 (stage mission rewards taken, 0/1) }. With none passed it holds one placeholder row
-- m_stageId = -1. Bare BlackDoor_Stage() passes every normal stage (debug).

local function num(v) return tonumber(v) or 0 end

local function placeholder()
    return { m_stageId = -1, m_stageStar = 0, m_reward1 = 0, m_reward2 = 0, m_reward3 = 0 }
end

LocalStageData = {
    m_stages = { placeholder() },
}

local SAVE_NAME = "LocalStageData"

function LocalStageData.Save()
    LocalDataManager.saveData(LocalStageData, SAVE_NAME)
end

local function reset()
    local rows = LocalStageData.m_stages
    for i = #rows, 1, -1 do rows[i] = nil end
    rows[1] = placeholder()
end

function LocalStageData.readData()
    if not LocalDataManager.haveKey(SAVE_NAME) then return false end
    reset()
    return LocalDataManager.readData(LocalStageData, SAVE_NAME)
end

-- back to no stage passed; saved
function LocalStageData.InitData()
    reset()
    LocalStageData.Save()
end

local function find(stageId)
    stageId = num(stageId)
    for _, r in ipairs(LocalStageData.m_stages) do
        if num(r.m_stageId) == stageId then return r end
    end
    return nil
end

local function pass(stageId, star, r1, r2, r3)
    local r = find(stageId)
    if r == nil then
        local rows = LocalStageData.m_stages
        if #rows == 1 and num(rows[1].m_stageId) == -1 then
            r = rows[1]
        else
            r = placeholder()
            rows[#rows + 1] = r
        end
        r.m_stageId = num(stageId)
    end
    r.m_stageStar = math.min(3, math.max(num(r.m_stageStar), num(star)))
    r.m_reward1 = math.max(num(r.m_reward1), num(r1))
    r.m_reward2 = math.max(num(r.m_reward2), num(r2))
    r.m_reward3 = math.max(num(r.m_reward3), num(r3))
end

local function totalStars()
    local sum = 0
    for _, r in ipairs(LocalStageData.m_stages) do sum = sum + num(r.m_stageStar) end
    return sum
end

local function starAchievement()
    if LocalAchievementData ~= nil and LocalAchievementData.addValue ~= nil then
        LocalAchievementData.addValue(LocalAchievementData.AchieveType("E_StarNum"), totalStars())
    end
end

-- keeps the best star count and every reward flag once taken; saved
function LocalStageData.StagePass(stageId, star, r1, r2, r3)
    pass(stageId, star, r1, r2, r3)
    LocalStageData.Save()
    starAchievement()
end

-- 0 not taken / 1 taken
function LocalStageData.GetRewardByIndex(stageId, index)
    local r = find(stageId)
    if r == nil then return 0 end
    return num(r["m_reward" .. string.format("%d", num(index))])
end

function LocalStageData.getStarByStageid(stageId)
    local r = find(stageId)
    return r and num(r.m_stageStar) or 0
end

-- every normal stage (Type 1, not the tutorial 149999) passed with 3 stars
function BlackDoor_Stage()
    local ids = {}
    for _, id in ipairs({ LuaData_stage.getIds() }) do
        local row = LuaData_stage.getValueTable(id)
        if row ~= nil and num(row.Type) == 1 and num(id) ~= 149999 then ids[#ids + 1] = num(id) end
    end
    table.sort(ids)
    for _, id in ipairs(ids) do pass(id, 3, 0, 0, 0) end
    LocalStageData.Save()
    starAchievement()
end

RegisterLuaData("localdata/localstagedata", { LocalStageData = LocalStageData }, { BlackDoor_Stage = BlackDoor_Stage })
