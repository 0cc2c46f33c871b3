-- ui/enterloading/enterloading: the boot scene's loading screen, an ObjectBase module (LuaFiles entry
-- { fileName = "ui/enterloading/enterloading", modeName = "EnterLoading" } of the LuaLoader).
-- Start (after LuaLoader.Start listens for Msg_IAPInitFinish) starts the payment and login SDKs;
-- Msg_LoginFinish (posted by LuaLoader.LoginCallback) leaves scene 0 for the home scene 1.

EnterLoading = EnterLoading or {}

local HOME_SCENE = 1

local left = false

-- once only: a later Msg_LoginFinish does nothing; the observer is removed in OnDestroy
local function onLoginFinish()
    if left then return end
    left = true
    print("EnterLoading: login finished, loading scene " .. HOME_SCENE)
    if SceneController ~= nil and SceneController.replaceScene ~= nil then
        SceneController.replaceScene(HOME_SCENE)
    else
        print("EnterLoading: no SceneController in Lua, scene 0 stays")
    end
end

-- self is the LuaLoader (kept across scenes): EnterLoading.host runs Lua timers for others (Guide)
function EnterLoading.Awake(self)
    EnterLoading.host = self
    print("EnterLoading.Awake")
end

function EnterLoading.Start(self)
    local nc = UNotificationCenter.sharedNotificationCenter()
    nc:addObserver("Msg_LoginFinish", onLoginFinish)
    IAPPayment.InitPayment()
    IAPUserLogin.InitLogin()
end

function EnterLoading.OnDestroy(self)
    if UNotificationCenter ~= nil then
        local nc = UNotificationCenter.sharedNotificationCenter()
        nc:removeObserver("Msg_LoginFinish")
    end
end
