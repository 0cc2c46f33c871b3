-- localdata/localplayerinfo: the player's own values, saved under "LocalPlayerInfo".
-- C# reads and writes the fields of this very table (getTable("LocalPlayerInfo")) and then calls Save.
-- Flags are 0/1 numbers (C# may write "1" strings); times are "yyyy-MM-dd-HH:mm:ss" or "".
-- Posts Msg_CoinChange, Msg_DiamondChange, Msg_PowerChange.

local function num(v) return tonumber(v) or 0 end

local function post(name, ...)
    if UNotificationCenter == nil then return end
    local nc = UNotificationCenter.sharedNotificationCenter()
    local ok, err = pcall(nc.postNotification, nc, name, ...)
    if not ok then print("LocalPlayerInfo: " .. name .. " observer failed: " .. tostring(err)) end
end

-- a starting value of ld_init row 1
local function initValue(key, default)
    if LuaData_init ~= nil then
        local t = LuaData_init.seekValue(1, key)
        if t ~= nil and tonumber(t[1]) ~= nil then return tonumber(t[1]) end
    end
    return default
end

LocalPlayerInfo = {
    m_CurRoleId = initValue("role_id", 10000),
    m_Coin = initValue("coin", 0),           -- a new player's values until InitBase runs
    m_Diamond = initValue("Diamond", 0),
    m_Power = initValue("vitality", 30),
    PowerUp = initValue("vitmax", 30),
    m_MaxScore = 0,
    m_userId = 0,
    m_name = "",
    m_time = "",
    m_newdayTime = "",
    m_newDay = 0,
    m_ChallengeCountReset = 0,
    m_signId = 0,
    m_signTime = "",
    m_soundState = 1,
    m_rate = 1,                 -- coin multiplier (item 70018 sets it)
    m_shopBuyCoin = 0,
    m_firstPassStage3 = 0,
    m_autoShowLibao = 0,
    m_shouchonglibao = 0,
    m_libaoId = 1,
    m_chaorenzhandui = 0,
    m_changenameState = 0,
    m_rankrewardState = 0,
    m_rankrewardTime = "",
    m_totalDistance = 0,
    m_totalScore = 0,
}

local SAVE_NAME = "LocalPlayerInfo"

function LocalPlayerInfo.Save()
    LocalDataManager.saveData(LocalPlayerInfo, SAVE_NAME)
end

function LocalPlayerInfo.readData()
    if not LocalDataManager.haveKey(SAVE_NAME) then return false end
    return LocalDataManager.readData(LocalPlayerInfo, SAVE_NAME)
end

-- a new player's values (C# then sets PowerUp, m_time, m_name and saves)
function LocalPlayerInfo.InitBase(coin, diamond, roleId, power)
    local P = LocalPlayerInfo
    P.m_Coin = num(coin)
    P.m_Diamond = num(diamond)
    P.m_CurRoleId = num(roleId)
    P.m_Power = num(power)
end

-- save defaults to true; only an explicit false skips it
function LocalPlayerInfo.ChangeCoin(delta, save)
    local P = LocalPlayerInfo
    P.m_Coin = math.max(0, num(P.m_Coin) + num(delta))
    if save ~= false then P.Save() end
    post("Msg_CoinChange")
end

function LocalPlayerInfo.ChangeDiamond(delta, save)
    local P = LocalPlayerInfo
    P.m_Diamond = math.max(0, num(P.m_Diamond) + num(delta))
    if save ~= false then P.Save() end
    post("Msg_DiamondChange")
end

-- a gain never lifts stamina above PowerUp (nor lowers stamina already above it)
function LocalPlayerInfo.ChangePower(delta, save)
    local P = LocalPlayerInfo
    local old = num(P.m_Power)
    local d = num(delta)
    local v = old + d
    if d > 0 then
        local cap = math.max(num(P.PowerUp), old)
        if v > cap then v = cap end
    end
    if v < 0 then v = 0 end
    P.m_Power = v
    if save ~= false then P.Save() end
    post("Msg_PowerChange")
end

function LocalPlayerInfo.SetMaxScore(score, save)
    local P = LocalPlayerInfo
    if num(score) > num(P.m_MaxScore) then
        P.m_MaxScore = num(score)
    end
    if save ~= false then P.Save() end
end

function LocalPlayerInfo.AddTotalDistance(n)
    local P = LocalPlayerInfo
    P.m_totalDistance = num(P.m_totalDistance) + num(n)
    P.Save()
end

function LocalPlayerInfo.AddTotalScore(n)
    local P = LocalPlayerInfo
    P.m_totalScore = num(P.m_totalScore) + num(n)
    P.Save()
end

RegisterLuaData("localdata/localplayerinfo", { LocalPlayerInfo = LocalPlayerInfo })
