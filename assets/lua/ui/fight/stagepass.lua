-- ui/fight/stagepass: arriving at the home (宅博士家) in a run. Loaded by main; it listens from then on:
--   Msg_Settlement (the runner leaves the home's back door, ZhaiHomeController) -> posts Msg_StagePass, which the
--     fight screen takes as "arrived home": in a normal stage (Type 1) that is the win (FightUIControll.StageWin
--     -> settlement/ui_SettlementWin), in the other modes only the arrived-home flag; then Msg_SaveTrophy (the
--     trophy bar fills) and Msg_ChangeHard (endless: the track's grade changed at the home, the speed follows).

StagePass = StagePass or {}

local function post(name, ...)
    if UNotificationCenter == nil then return end
    local nc = UNotificationCenter.sharedNotificationCenter()
    local ok, err = pcall(nc.postNotification, nc, name, ...)
    if not ok then print("StagePass: " .. name .. " observer failed: " .. tostring(err)) end
end

-- notification handlers get (name, params): params is the C# object[] (0-based)
local function onSettlement()
    print("StagePass: home reached")
    post("Msg_StagePass")
    post("Msg_SaveTrophy")
    post("Msg_ChangeHard")
end

if not StagePass.listening and UNotificationCenter ~= nil then
    StagePass.listening = true
    local nc = UNotificationCenter.sharedNotificationCenter()
    nc:addObserver("Msg_Settlement", onSettlement)
end
