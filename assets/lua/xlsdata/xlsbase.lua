-- xlsbase: the generic read API shared by every xlsdata/ld_* table.
-- CreateXlsTable(columns, rows) returns a table of functions only (no data fields), called from C#
-- with '.' (no self). columns[1] is "id"; rows are arrays of values in column order.
-- Ids may arrive as floats (10000.0); they are normalised to integers before lookup.

local function normid(id)
    if id == nil then return nil end
    local n = tonumber(id)
    if n == nil then return id end
    return math.tointeger(n) or n
end

function CreateXlsTable(columns, rows)
    local ncol = #columns
    local colpos = {}                 -- column name -> 1-based position
    for i, name in ipairs(columns) do colpos[name] = i end

    local byid = {}                   -- id -> array of row numbers (table order)
    local ids = {}                    -- unique ids, ascending
    for r, row in ipairs(rows) do
        local id = normid(row[1])
        local list = byid[id]
        if list == nil then
            list = {}
            byid[id] = list
            ids[#ids + 1] = id
        end
        list[#list + 1] = r
    end
    table.sort(ids)

    local function rowtable(r)
        local row = rows[r]
        if row == nil then return nil end
        local t = {}
        for i = 1, ncol do t[columns[i]] = row[i] end
        return t
    end

    local function firstrow(id)
        local list = byid[normid(id)]
        if list == nil then return nil end
        return list[1]
    end

    local function copy(list)
        local t = {}
        if list then for i = 1, #list do t[i] = list[i] end end
        return t
    end

    local T = {}

    function T.getIds()
        return table.unpack(ids)
    end

    function T.getValue(id)
        local r = firstrow(id)
        if r == nil then return end
        return table.unpack(rows[r], 1, ncol)
    end

    function T.getValueByIndex(index)
        local row = rows[normid(index)]
        if row == nil then return end
        return table.unpack(row, 1, ncol)
    end

    function T.getKeysInfo()
        local t = {}
        for i = 1, ncol do
            t[#t + 1] = columns[i]
            t[#t + 1] = i - 1
        end
        return table.unpack(t)
    end

    function T.getValueTable(id)
        local r = firstrow(id)
        if r == nil then return nil end
        return rowtable(r)
    end

    function T.getValueTableByIndex(index)
        return rowtable(normid(index))
    end

    function T.getValueFieldByIndex(index, col)
        local row = rows[normid(index)]
        local c = colpos[col]
        if row == nil or c == nil then return nil end
        return row[c]
    end

    function T.getValuesCount()
        return #rows
    end

    function T.getValueIndexs(id)
        return copy(byid[normid(id)])
    end

    function T.getNoBlankIndexs(id)
        return copy(byid[normid(id)])
    end

    function T.seekValue(id, col)
        local t = {}
        local c = colpos[col]
        local list = byid[normid(id)]
        if c and list then
            for i = 1, #list do t[i] = rows[list[i]][c] end
        end
        return t
    end

    function T.quickseekValue(id, col)
        local r = firstrow(id)
        local c = colpos[col]
        if r == nil or c == nil then return nil end
        return rows[r][c]
    end

    -- Length in rows of an obstacle part: its largest distance rounded up to a whole multiple of
    -- obstracle_count (ld_const); unknown or non-positive ids give one obstracle_count.
    function T.getDistance(id)
        local unit = 36
        if LuaData_const ~= nil then
            for i = 1, LuaData_const.getValuesCount() do
                local t = LuaData_const.getValueTableByIndex(i)
                if t.key == "obstracle_count" then
                    unit = math.tointeger(tonumber(t.value)) or unit
                    break
                end
            end
        end
        local c = colpos["distance"]
        local list = byid[normid(id)]
        local n = normid(id)
        if c == nil or list == nil or type(n) ~= "number" or n <= 0 then return unit end
        local maxd = 0
        for i = 1, #list do
            local d = rows[list[i]][c]
            if d > maxd then maxd = d end
        end
        if maxd <= 0 then return unit end
        return math.tointeger(math.ceil(maxd / unit) * unit)
    end

    return T
end
