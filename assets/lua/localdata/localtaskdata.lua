-- localdata/localtaskdata: the three daily tasks of the current task stage, saved under "LocalTaskData".
-- m_values = 1-based array of { Id = ld_mission id, m_type = its Type, value = progress, m_state }
-- (m_state <= 0 open, 0 finished unclaimed, 1 claimed; C# writes strings). m_stage, m_taskcount (claims).

local function num(v) return tonumber(v) or 0 end

LocalTaskData = {
    m_stage = 1,
    m_taskcount = 0,
    m_values = {},
}

local SAVE_NAME = "LocalTaskData"

function LocalTaskData.Save()
    LocalDataManager.saveData(LocalTaskData, SAVE_NAME)
end

function LocalTaskData.readData()
    if not LocalDataManager.haveKey(SAVE_NAME) then return false end
    local values = LocalTaskData.m_values
    for i = #values, 1, -1 do values[i] = nil end
    values[1] = { Id = 0, m_type = 0, value = 0, m_state = -1 }
    local ok = LocalDataManager.readData(LocalTaskData, SAVE_NAME)
    for i = #values, 1, -1 do
        if num(values[i].Id) <= 0 then table.remove(values, i) end
    end
    return ok
end

-- ld_mission ids of a task stage
local function missionsOf(stage)
    local ids = {}
    for _, id in ipairs({ LuaData_mission.getIds() }) do
        local row = LuaData_mission.getValueTable(id)
        if row ~= nil and num(row.Stage) == stage then ids[#ids + 1] = id end
    end
    return ids
end

-- three distinct random missions of the stage (all of them when it has fewer), sorted by id; saved
function LocalTaskData.InitData(stage)
    stage = num(stage)
    local ids = missionsOf(stage)
    if #ids == 0 then ids = { LuaData_mission.getIds() } end
    for i = #ids, 2, -1 do
        local j = math.random(i)
        ids[i], ids[j] = ids[j], ids[i]
    end
    local picked = {}
    for i = 1, math.min(3, #ids) do picked[i] = ids[i] end
    table.sort(picked)

    local values = LocalTaskData.m_values
    for i = #values, 1, -1 do values[i] = nil end
    for i, id in ipairs(picked) do
        local row = LuaData_mission.getValueTable(id)
        values[i] = { Id = num(id), m_type = num(row.Type), value = 0, m_state = -1 }
    end
    LocalTaskData.m_stage = stage
    LocalTaskData.m_taskcount = 0
    LocalTaskData.Save()
end

RegisterLuaData("localdata/localtaskdata", { LocalTaskData = LocalTaskData })
