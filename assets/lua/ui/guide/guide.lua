-- ui/guide/guide: the new-player guide (steps and their numbers are localdata/localguideinfo).
-- Loaded by main; it listens from then on:
--   Msg_UIChange to ui_home while the teach stage is ahead -> about a second later posts
--     Msg_GuideTeach (home starts the teach stage 149999);
--   Msg_GuideStageEnd (the teach stage's result screen) -> guide moves on to the sign-in step.
-- Guide.showStep(n) (LocalGuideInfo.GuideByIndex): jiaocheng -> Msg_GuideTeach, qiandao ->
-- Msg_GuideSign, mianfeilibao -> the free gift pack (without one in ld_package: straight on to the
-- paid one), shoufeilibao -> the first-charge pack 1. Also usable as an ObjectBase module (no callbacks).

Guide = Guide or {}

local function post(name, ...)
    if UNotificationCenter == nil then return end
    local nc = UNotificationCenter.sharedNotificationCenter()
    local ok, err = pcall(nc.postNotification, nc, name, ...)
    if not ok then print("Guide: " .. name .. " observer failed: " .. tostring(err)) end
end

local function steps()
    return LocalGuideInfo.getGuideTable()
end

-- the first free (price <= 0) gift pack, or nil
local function freePack()
    if LuaData_package == nil then return nil end
    for _, id in ipairs({ LuaData_package.getIds() }) do
        local p = LuaData_package.getValueTable(id)
        if p ~= nil and (tonumber(p.price) or 0) <= 0 then return id end
    end
    return nil
end

local function pushUI(path, ...)
    if UIController ~= nil and UIController.pushUI ~= nil then
        UIController.pushUI(path, ...)
    else
        print("Guide: no UIController to open " .. path)
    end
end

function Guide.showStep(index)
    local s = steps()
    if index == s.jiaocheng then
        post("Msg_GuideTeach")
    elseif index == s.qiandao then
        post("Msg_GuideSign")
    elseif index == s.mianfeilibao then
        local id = freePack()
        if id ~= nil then
            pushUI("libao/ui_libao", id)
        else
            LocalGuideInfo.setGuideIndex(s.shoufeilibao)
            Guide.showStep(s.shoufeilibao)
        end
    elseif index == s.shoufeilibao then
        pushUI("libao/ui_libao", 1)
    end
end

local function teachAhead()
    return LocalGuideInfo.getIsGuide() == 0 and LocalGuideInfo.getGuideIndex() <= steps().jiaocheng
end

local function teachNow()
    if teachAhead() then
        print("Guide: teach stage")
        Guide.showStep(steps().jiaocheng)
    end
end

-- notification handlers get (name, params): params is the C# object[] (0-based)
-- The jump waits a moment so the home screen's Start (a new player's first values) runs first; the
-- timer is the LuaLoader's (EnterLoading.host), without it the jump is immediate.
local function onUIChange(_, params)
    if LocalGuideInfo == nil or params == nil then return end
    if tostring(params[1]) ~= "ui_home" or not teachAhead() then return end
    local host = EnterLoading ~= nil and EnterLoading.host or nil
    if host == nil or not pcall(host.InvokeLua, host, teachNow, "GuideTeach", 1) then
        teachNow()
    end
end

local function onStageEnd()
    if LocalGuideInfo == nil then return end
    LocalGuideInfo.m_isGuide = -1
    if LocalGuideInfo.getGuideIndex() <= steps().jiaocheng then
        LocalGuideInfo.m_guideIndex = steps().qiandao
    end
    LocalGuideInfo.Save()
end

if not Guide.listening and UNotificationCenter ~= nil then
    Guide.listening = true
    local nc = UNotificationCenter.sharedNotificationCenter()
    nc:addObserver("Msg_UIChange", onUIChange)
    nc:addObserver("Msg_GuideStageEnd", onStageEnd)
end
