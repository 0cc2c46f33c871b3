-- localdata/localguideinfo: where the new-player guide is, saved under "LocalGuideInfo".
-- Steps (getGuideTable): 1 jiaocheng = the teach stage, 2 qiandao = first sign-in, 3 mianfeilibao =
-- free gift pack, 4 shoufeilibao = paid gift pack; past 4 the guide is over.
-- m_guideIndex = current step; m_isGuide 0 = teach running / -1 = done or skipped (C# writes "-1");
-- m_Guidelevelup 0 = show the level-up finger; m_donext = last setGuideDonext value.
-- What a step shows is ui/guide/guide (Guide.showStep).

local function num(v) return tonumber(v) or 0 end

local GUIDE_TABLE = { jiaocheng = 1, qiandao = 2, mianfeilibao = 3, shoufeilibao = 4 }

LocalGuideInfo = {
    m_guideIndex = GUIDE_TABLE.jiaocheng,
    m_isGuide = 0,
    m_Guidelevelup = 0,
    m_donext = 0,
}

local SAVE_NAME = "LocalGuideInfo"

function LocalGuideInfo.Save()
    LocalDataManager.saveData(LocalGuideInfo, SAVE_NAME)
end

function LocalGuideInfo.readData()
    if not LocalDataManager.haveKey(SAVE_NAME) then return false end
    return LocalDataManager.readData(LocalGuideInfo, SAVE_NAME)
end

function LocalGuideInfo.getGuideIndex(_)
    return num(LocalGuideInfo.m_guideIndex)
end

function LocalGuideInfo.getGuideTable(_)
    return GUIDE_TABLE
end

-- 0 while the teach stage is still ahead, -1 after it (or after a skip)
function LocalGuideInfo.getIsGuide()
    if num(LocalGuideInfo.m_isGuide) == -1 or num(LocalGuideInfo.m_guideIndex) > GUIDE_TABLE.jiaocheng then
        return -1
    end
    return 0
end

function LocalGuideInfo.setGuideIndex(index)
    LocalGuideInfo.m_guideIndex = num(index)
    LocalGuideInfo.Save()
end

function LocalGuideInfo.setGuideDonext(v)
    LocalGuideInfo.m_donext = num(v)
    LocalGuideInfo.Save()
end

-- shows the guide of a step
function LocalGuideInfo.GuideByIndex(index)
    if Guide ~= nil and Guide.showStep ~= nil then
        Guide.showStep(num(index))
    end
end

RegisterLuaData("localdata/localguideinfo", { LocalGuideInfo = LocalGuideInfo })
