-- localdata/localsystemdata: one module, two tables.
-- LocalSystemData (saved under "LocalSystemData"): values the server hands out, kept for offline
--   starts; bGiftUI = -1 unknown / 0 off / 1 on (applied to Config.bGiftUI when read back).
-- LocalBillInfo (saved under "LocalBillInfo"): server bills whose result never came back, retried
--   from the settings screen. m_bills = 1-based array of { m_payId, m_billId, m_time (seconds) }.

local function num(v) return tonumber(v) or 0 end

LocalSystemData = {
    bGiftUI = -1,
}

function LocalSystemData.SetValue(key, value)
    if type(LocalSystemData[key]) == "function" then return end
    LocalSystemData[key] = tonumber(value) or value
end

function LocalSystemData.Save()
    LocalDataManager.saveData(LocalSystemData, "LocalSystemData")
end

function LocalSystemData.readData()
    if not LocalDataManager.haveKey("LocalSystemData") then return false end
    local ok = LocalDataManager.readData(LocalSystemData, "LocalSystemData")
    local gift = num(LocalSystemData.bGiftUI)
    if gift >= 0 and Config ~= nil then
        Config.bGiftUI = gift ~= 0
    end
    return ok
end

local BILL_KEEP_SECONDS = 7 * 24 * 3600

LocalBillInfo = {
    m_bills = {},
}

function LocalBillInfo.Save()
    LocalDataManager.saveData(LocalBillInfo, "LocalBillInfo")
end

function LocalBillInfo.readData()
    if not LocalDataManager.haveKey("LocalBillInfo") then return false end
    local bills = LocalBillInfo.m_bills
    for i = #bills, 1, -1 do bills[i] = nil end
    bills[1] = { m_payId = 0, m_billId = "", m_time = 0 }
    local ok = LocalDataManager.readData(LocalBillInfo, "LocalBillInfo")
    for i = #bills, 1, -1 do
        if tostring(bills[i].m_billId) == "" then table.remove(bills, i) end
    end
    return ok
end

function LocalBillInfo.addBill(payId, billId, seconds)
    local bills = LocalBillInfo.m_bills
    bills[#bills + 1] = { m_payId = num(payId), m_billId = tostring(billId), m_time = num(seconds) }
    LocalBillInfo.Save()
end

-- forgets bills older than a week
function LocalBillInfo.refreshBilllist(nowSeconds)
    local now = num(nowSeconds)
    local bills = LocalBillInfo.m_bills
    local changed = false
    for i = #bills, 1, -1 do
        if now - num(bills[i].m_time) > BILL_KEEP_SECONDS then
            table.remove(bills, i)
            changed = true
        end
    end
    if changed then LocalBillInfo.Save() end
end

function LocalBillInfo.getBillCount()
    return #LocalBillInfo.m_bills
end

-- the first bill: its reward (ld_recharge drop of its pay id) and its bill id
function LocalBillInfo.getBillInfo()
    local b = LocalBillInfo.m_bills[1]
    if b == nil then return 0, "" end
    local drop = 0
    local row = Payment.getPayIndex(b.m_payId)
    if row > 0 then drop = num(LuaData_recharge.getValueFieldByIndex(row, "drop")) end
    return drop, tostring(b.m_billId)
end

function LocalBillInfo.removeBill(billId)
    local id = tostring(billId)
    local bills = LocalBillInfo.m_bills
    for i = #bills, 1, -1 do
        if tostring(bills[i].m_billId) == id then table.remove(bills, i) end
    end
    LocalBillInfo.Save()
end

RegisterLuaData("localdata/localsystemdata", { LocalSystemData = LocalSystemData, LocalBillInfo = LocalBillInfo })
