-- config/config: the package's settings. DoFile'd by LuaLoader before main (PluginUmeng reads it at
-- LuaLoader.Start), so it registers itself. Bare function keys: getConfigData, ConfigHaveSwitch,
-- getPayInfo. main.getConfigTable returns Config itself (UpdateManager writes Config.bGiftUI).

Config = {
    umengAppKey = "happyrun000000000000000",
    umengchannel = "default",
    packageName = "com.fenvavel.happyrun",
    channel = "default",            -- must equal ld_recharge "channel" of the offers shown
    sdkpaychannelid = 0,
    otherpay = nil,                 -- nil: no payment chooser
    limitmoney = nil,               -- nil: pay code path (no SMS / server bill split)
    payinfo = nil,                  -- nil: Payment.getPayCode
    payextrainfo = "",              -- getPayInfo, appended when payextra
    bAbout = nil,                   -- nil hides the about button

    -- switches (ConfigHaveSwitch)
    bExit = false,
    bGiftUI = true,
    bMoreGame = true,
    bSDKLogin = true,
    bShareScreen = false,
    bShowUserId = false,
    bSound = false,                 -- true: the payment SDK decides the sound (isMusicEnabled), not the saved setting
    changeprice = false,
    payextra = false,

    -- the game server and the time source (stand-ins on this machine)
    serverHost = "127.0.0.1",
    serverPort = 17890,
    timeUrl = "http://127.0.0.1:17891/time",
    timeHost = "apistore.baidu.com",  -- the host DateManager asks the time of; the host maps it to timeUrl
}

-- value of a key, or nil
function getConfigData(key)
    return Config[key]
end

-- a boolean switch as it is; any other key: true when it has a value
function ConfigHaveSwitch(key)
    local v = Config[key]
    if type(v) == "boolean" then return v end
    return v ~= nil
end

function getPayInfo()
    return Config.payextrainfo or ""
end

local d = LuaData.New("config/config")
d:setTable("Config", Config)
d:setFunction("getConfigData", getConfigData)
d:setFunction("ConfigHaveSwitch", ConfigHaveSwitch)
d:setFunction("getPayInfo", getPayInfo)
LuaManager.Instance:set_Item("config/config", d)
