-- localdata/localitemlist: counts of the items the player holds, saved under "LocalItemList".
-- m_items = 1-based array of { m_id = ld_item id, m_num = count }.
-- Currency items are not stored: ld_item Type 1 (E_Coin) -> coins, 12 (E_Diamond) -> diamonds,
-- 4 (stamina) -> power, each value x count; 70018 (wish) sets LocalPlayerInfo.m_rate to its value.

local function num(v) return tonumber(v) or 0 end

local TYPE_COIN, TYPE_DIAMOND, TYPE_POWER = 1, 12, 4
local ITEM_WISH = 70018

LocalItemList = {
    m_items = {},
}

local SAVE_NAME = "LocalItemList"

function LocalItemList.Save()
    LocalDataManager.saveData(LocalItemList, SAVE_NAME)
end

function LocalItemList.readData()
    if not LocalDataManager.haveKey(SAVE_NAME) then return false end
    local items = LocalItemList.m_items
    for i = #items, 1, -1 do items[i] = nil end
    items[1] = { m_id = 0, m_num = 0 }
    local ok = LocalDataManager.readData(LocalItemList, SAVE_NAME)
    for i = #items, 1, -1 do
        if num(items[i].m_id) <= 0 then table.remove(items, i) end
    end
    return ok
end

local function find(id)
    id = num(id)
    for _, r in ipairs(LocalItemList.m_items) do
        if num(r.m_id) == id then return r end
    end
    return nil
end

function LocalItemList.getItemNum(itemId)
    local r = find(itemId)
    return r and num(r.m_num) or 0
end

-- true when the item went to the player's currencies instead of the list
local function giveCurrency(id, count)
    local row = LuaData_item ~= nil and LuaData_item.getValueTable(id) or nil
    if row == nil then return false end
    local t = num(row.Type)
    local value = tonumber(row.value) or 1
    if t == TYPE_COIN then
        LocalPlayerInfo.ChangeCoin(count * value, true)
    elseif t == TYPE_DIAMOND then
        LocalPlayerInfo.ChangeDiamond(count * value, true)
    elseif t == TYPE_POWER then
        LocalPlayerInfo.ChangePower(count * value, true)
    elseif id == ITEM_WISH then
        LocalPlayerInfo.m_rate = value
        LocalPlayerInfo.Save()
    else
        return false
    end
    return true
end

-- adds delta (negative on use); a gain of a currency item goes to the player
function LocalItemList.ItemChange(itemId, delta)
    local id, d = num(itemId), num(delta)
    if d > 0 and giveCurrency(id, d) then return end
    local r = find(id)
    if r == nil then
        if d <= 0 then return end
        r = { m_id = id, m_num = 0 }
        local items = LocalItemList.m_items
        items[#items + 1] = r
    end
    r.m_num = math.max(0, num(r.m_num) + d)
    LocalItemList.Save()
end

-- a reward item (70000-79999) from a drop
function LocalItemList.addDrop(itemId, count)
    LocalItemList.ItemChange(itemId, count)
end

RegisterLuaData("localdata/localitemlist", { LocalItemList = LocalItemList })
