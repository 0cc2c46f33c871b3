-- localdata/localachievementdata: one row per achievement Type, saved under "LocalAchievementData".
-- m_achieves = 1-based array of { m_id = current ld_achievement tier id (C# writes the next id),
-- m_type = Type, m_value = progress (kept across tiers), m_state = -1 open / 1 last tier claimed }.

local function num(v) return tonumber(v) or 0 end

-- DataAchievement.AchieveType
local TYPES = {
    E_RoleUpgradeLevel = 1, E_GetCoinNum = 2, E_BossNum = 3, E_UseItemCount = 4, E_SprintCount = 5,
    E_RoleNum = 6, E_StarNum = 7, E_MonsterNum = 8, E_ReliveCount = 9, E_MagnetUseCount = 10,
    E_AirshipCount = 11, E_BombCount = 12,
}
-- these report a level/total reached, not an increment: progress keeps the largest
local HIGHEST = { [TYPES.E_RoleUpgradeLevel] = true, [TYPES.E_RoleNum] = true, [TYPES.E_StarNum] = true }

LocalAchievementData = {
    m_achieves = {},
}

local SAVE_NAME = "LocalAchievementData"

function LocalAchievementData.Save()
    LocalDataManager.saveData(LocalAchievementData, SAVE_NAME)
end

function LocalAchievementData.readData()
    if not LocalDataManager.haveKey(SAVE_NAME) then return false end
    local rows = LocalAchievementData.m_achieves
    for i = #rows, 1, -1 do rows[i] = nil end
    rows[1] = { m_id = 0, m_type = 0, m_value = 0, m_state = -1 }
    local ok = LocalDataManager.readData(LocalAchievementData, SAVE_NAME)
    for i = #rows, 1, -1 do
        if num(rows[i].m_id) <= 0 then table.remove(rows, i) end
    end
    return ok
end

-- one row per Type at its first tier (smallest id), in Type order; saved
function LocalAchievementData.InitData()
    local first = {}
    for _, id in ipairs({ LuaData_achievement.getIds() }) do
        local row = LuaData_achievement.getValueTable(id)
        local t = num(row.Type)
        if first[t] == nil or num(id) < first[t] then first[t] = num(id) end
    end
    local types = {}
    for t in pairs(first) do types[#types + 1] = t end
    table.sort(types)

    local rows = LocalAchievementData.m_achieves
    for i = #rows, 1, -1 do rows[i] = nil end
    for i, t in ipairs(types) do
        rows[i] = { m_id = first[t], m_type = t, m_value = 0, m_state = -1 }
    end
    LocalAchievementData.Save()
end

-- 0 for names with no Type (E_HpUseCount, E_ShieldCount)
function LocalAchievementData.AchieveType(name)
    return TYPES[name] or 0
end

function LocalAchievementData.addValue(achieveType, amount)
    local t = num(achieveType)
    if t <= 0 then return end
    if #LocalAchievementData.m_achieves == 0 then LocalAchievementData.InitData() end
    for _, r in ipairs(LocalAchievementData.m_achieves) do
        if num(r.m_type) == t then
            if HIGHEST[t] then
                r.m_value = math.max(num(r.m_value), num(amount))
            else
                r.m_value = num(r.m_value) + num(amount)
            end
            LocalAchievementData.Save()
            return
        end
    end
end

RegisterLuaData("localdata/localachievementdata", { LocalAchievementData = LocalAchievementData })
