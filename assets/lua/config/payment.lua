-- config/payment: pay ids are ld_recharge ids. Fields come from the ld_recharge row of the pay id
-- (id, name, drop, Type, price, discount, times, channel, paycode ...).

Payment = {}

-- what a field reads as when the pay id or its column is unknown
local defaults = { price = 0, times = 0, drop = 0 }

-- ld_recharge row number of a pay id (0 when unknown)
function Payment.getPayIndex(payId)
    local id = tonumber(payId)
    local n = LuaData_recharge.getValuesCount()
    for row = 1, n do
        if tonumber(LuaData_recharge.getValueFieldByIndex(row, "id")) == id then
            return row
        end
    end
    return 0
end

function Payment.getPayFieldByPayId(payId, field)
    local row = Payment.getPayIndex(payId)
    if row > 0 then
        local v = LuaData_recharge.getValueFieldByIndex(row, field)
        if v ~= nil then return v end
    end
    local v = defaults[field]
    if v == nil then v = "" end
    return v
end

-- the code handed to the payment SDK
function Payment.getPayCode(payId)
    local row = Payment.getPayIndex(payId)
    if row > 0 then
        local code = LuaData_recharge.getValueFieldByIndex(row, "paycode")
        if code ~= nil and code ~= "" then return tostring(code) end
    end
    local id = tonumber(payId)
    if id == nil then return nil end
    return string.format("%d", math.tointeger(id) or math.floor(id))
end

RegisterLuaData("config/payment", { Payment = Payment })
