-- localdata/localrolelist: the roles the player owns, saved under "LocalRoleList".
-- m_roles = 1-based array of { m_ObjectId = role id, m_Skill1 = active skill id, m_Skill2 = passive
-- skill id }, at most one role per ld_role Type. The current role is LocalPlayerInfo.m_CurRoleId.
-- Posts Msg_RoleLevelUp(oldId, newId) and Msg_RoleUnlock(role Type).

local function num(v) return tonumber(v) or 0 end

local function post(name, ...)
    if UNotificationCenter == nil then return end
    local nc = UNotificationCenter.sharedNotificationCenter()
    local ok, err = pcall(nc.postNotification, nc, name, ...)
    if not ok then print("LocalRoleList: " .. name .. " observer failed: " .. tostring(err)) end
end

local function roleRow(id)
    return LuaData_role.getValueTable(num(id))
end

local function newRow(id)
    local r = roleRow(id) or {}
    return { m_ObjectId = num(id), m_Skill1 = num(r.skill_1), m_Skill2 = num(r.skill_2) }
end

LocalRoleList = {
    m_roles = {},
}

local SAVE_NAME = "LocalRoleList"

function LocalRoleList.Save()
    LocalDataManager.saveData(LocalRoleList, SAVE_NAME)
end

function LocalRoleList.readData()
    if not LocalDataManager.haveKey(SAVE_NAME) then return false end
    local roles = LocalRoleList.m_roles
    for i = #roles, 1, -1 do roles[i] = nil end
    roles[1] = { m_ObjectId = 0, m_Skill1 = 0, m_Skill2 = 0 }
    local ok = LocalDataManager.readData(LocalRoleList, SAVE_NAME)
    -- drop the template row when nothing was saved over it
    for i = #roles, 1, -1 do
        if num(roles[i].m_ObjectId) <= 0 then table.remove(roles, i) end
    end
    return ok
end

function LocalRoleList.Clear()
    local roles = LocalRoleList.m_roles
    for i = #roles, 1, -1 do roles[i] = nil end
end

local function find(id)
    id = num(id)
    for i, r in ipairs(LocalRoleList.m_roles) do
        if num(r.m_ObjectId) == id then return r, i end
    end
    return nil
end

local function typeOf(id)
    local r = roleRow(id)
    return r and num(r.Type) or -1
end

local function findByType(t)
    for i, r in ipairs(LocalRoleList.m_roles) do
        if typeOf(r.m_ObjectId) == t then return r, i end
    end
    return nil
end

-- role count achievement follows the list
local function roleNumAchievement()
    if LocalAchievementData ~= nil and LocalAchievementData.addValue ~= nil then
        LocalAchievementData.addValue(LocalAchievementData.AchieveType("E_RoleNum"), #LocalRoleList.m_roles)
    end
end

-- a new role; a role of a Type already owned is not added twice. save = true: a purchase or reward,
-- saved and announced with Msg_RoleUnlock(Type).
function LocalRoleList.addRole(roleId, save)
    local id = num(roleId)
    if id <= 0 or find(id) ~= nil then return end
    local t = typeOf(id)
    if t > 0 and findByType(t) ~= nil then return end
    local roles = LocalRoleList.m_roles
    roles[#roles + 1] = newRow(id)
    if save == true then
        LocalRoleList.Save()
        roleNumAchievement()
        post("Msg_RoleUnlock", t)
    end
end

function LocalRoleList.getRoles()
    return LocalRoleList.m_roles
end

function LocalRoleList.getCount()
    return #LocalRoleList.m_roles
end

function LocalRoleList.getRoleIdByIndex(i)
    local r = LocalRoleList.m_roles[num(i)]
    return r and num(r.m_ObjectId) or 0
end

-- the row of LocalPlayerInfo.m_CurRoleId (argument ignored); a role not in the list (a teach role)
-- gets a row built from ld_role
function LocalRoleList.getCurRole(_)
    local cur = num(LocalPlayerInfo.m_CurRoleId)
    local r = find(cur)
    if r ~= nil then return r end
    return newRow(cur)
end

-- moves an owned role to another level id of its Type and tells the screens
local function changeLevel(row, newId)
    local old = num(row.m_ObjectId)
    newId = num(newId)
    if newId <= 0 or newId == old or roleRow(newId) == nil then return end
    row.m_ObjectId = newId
    if num(LocalPlayerInfo.m_CurRoleId) == old then
        LocalPlayerInfo.m_CurRoleId = newId
        LocalPlayerInfo.Save()
    end
    LocalRoleList.Save()
    post("Msg_RoleLevelUp", old, newId)
end

local function nextId(id)
    local r = roleRow(id)
    if r == nil then return 0 end
    if num(r.next_id) > 0 then return num(r.next_id) end
    if num(r.level) < num(r.level_max) then return num(id) + 1 end
    return 0
end

local function maxId(id)
    local r = roleRow(id)
    if r == nil then return 0 end
    return num(id) + num(r.level_max) - num(r.level)
end

function LocalRoleList.CurRoleLevelup()
    local r = find(LocalPlayerInfo.m_CurRoleId)
    if r ~= nil then changeLevel(r, nextId(r.m_ObjectId)) end
end

function LocalRoleList.CurRoleMaxLevelup()
    local r = find(LocalPlayerInfo.m_CurRoleId)
    if r ~= nil then changeLevel(r, maxId(r.m_ObjectId)) end
end

function LocalRoleList.SetRoleMaxLevel(roleId)
    local r = find(roleId)
    if r ~= nil then changeLevel(r, maxId(r.m_ObjectId)) end
end

-- 0: active skill (m_Skill1), 1: passive skill (m_Skill2) to its ld_skill Next
function LocalRoleList.CurRoleSkillLevelup(which)
    local r = find(LocalPlayerInfo.m_CurRoleId)
    if r == nil then return end
    local key = (num(which) == 0) and "m_Skill1" or "m_Skill2"
    local s = LuaData_skill.getValueTable(num(r[key]))
    if s ~= nil and num(s.Next) > 0 then
        r[key] = num(s.Next)
        LocalRoleList.Save()
    end
end

-- DataSkill.SkillType
local SKILL_TYPES = { E_Damage = 1, E_Hp = 2, E_ProtectCover = 3, E_Score = 4, E_Coin = 5 }

function LocalRoleList.SkillType(name)
    return SKILL_TYPES[name] or 0
end

RegisterLuaData("localdata/localrolelist", { LocalRoleList = LocalRoleList })
