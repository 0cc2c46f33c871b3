-- protocol/protocolhelper: the messages the game exchanges with its server through NetworkManager.
-- C# reaches it through LuaManager: getProtoId(name), getProtoName(id), getLuaSendData(name, ...) (which
-- calls ProtoHelper.getSendPbData and then reads LuaHelper.StringBuffer) and getLuaReceiveData(name, bytes).
--
-- Encoding: protobuf wire format, written here.
--   key = varint(field number << 3 | wire type); wire type 0 = varint (int32/int64/bool; negatives as
--   10-byte two's complement), wire type 2 = length-delimited (string, bytes, embedded message).
--   Repeated fields repeat their key. Every field is written, even at its default.
-- A reply carries the id of its request. Decoded tables have every field of the schema: a missing field
-- comes back as its default (0, false, "", {} for repeated fields, a table of defaults for a message).

ProtoHelper = {}

-- field: { number, name, type, repeated }; type is "int32", "int64", "bool", "string", "bytes" or a schema
local Result = {
    { 1, "succeed", "bool" },
    { 2, "extra", "int32" },
}

local RankItem = {
    { 1, "rank", "int32" },
    { 2, "name", "string" },
    { 3, "value", "int32" },
}

-- send: the request, in the order C# passes the arguments; recv: the reply
local Protos = {
    PackageSign = { id = 101,
        send = { { 1, "channel", "string" }, { 2, "sign", "string" } },
        recv = { { 1, "res", Result }, { 2, "sign", "string", true } } },
    GiftSwitch = { id = 102,
        send = { { 1, "channel", "string" } },
        recv = { { 1, "res", Result }, { 2, "giftstate", "int32" } } },
    CheckVersion = { id = 103,
        send = { { 1, "channel", "string" }, { 2, "version", "string" } },
        recv = { { 1, "res", Result } } },
    SDKLogin = { id = 104,
        send = { { 1, "channel", "string" }, { 2, "uin", "string" }, { 3, "token", "bytes" },
                 { 4, "extra", "bytes" }, { 5, "app_data", "bytes" } },
        recv = { { 1, "result", "int32" }, { 2, "result2", "string" }, { 3, "user_id", "int64" } } },
    Register = { id = 201,
        send = { { 1, "name", "string" }, { 2, "platform", "string" }, { 3, "version", "string" } },
        recv = { { 1, "res", Result }, { 2, "userid", "int32" } } },
    Login = { id = 202,
        send = { { 1, "userid", "int32" }, { 2, "version", "string" } },
        recv = { { 1, "res", Result } } },
    RankList = { id = 203,
        send = { { 1, "userid", "int32" }, { 2, "score", "int32" } },
        recv = { { 1, "res", Result }, { 2, "myrank", "int32" }, { 3, "rank", RankItem, true } } },
    ServerTime = { id = 204,
        send = {},
        recv = { { 1, "res", Result }, { 2, "time", "int64" } } },
    ChangeName = { id = 205,
        send = { { 1, "userid", "int32" }, { 2, "name", "string" } },
        recv = { { 1, "res", Result } } },
    ReqBill = { id = 301,
        send = { { 1, "payid", "int32" }, { 2, "buynum", "int32" }, { 3, "fee", "int32" },
                 { 4, "user_id", "int32" }, { 5, "channel_id", "int32" } },
        recv = { { 1, "res", Result }, { 2, "bill_id", "string" } } },
    BillResult = { id = 302,
        send = { { 1, "bill_id", "string" }, { 2, "channel_id", "int32" } },
        recv = { { 1, "res", Result } } },
}

local NameById = {}
for name, p in pairs(Protos) do NameById[p.id] = name end

-- ---- wire ----

local function toInteger(v)
    if type(v) == "boolean" then return v and 1 or 0 end
    if type(v) == "string" then v = tonumber(v) end
    if type(v) ~= "number" then return 0 end
    local i = math.tointeger(v)
    if i then return i end
    if v ~= v then return 0 end
    return math.tointeger(v >= 0 and math.floor(v) or math.ceil(v)) or 0
end

local function varint(out, n)
    -- n is a 64-bit integer; a negative one is sent as its unsigned 64-bit form (10 bytes)
    while math.ult(0x7f, n) do
        out[#out + 1] = string.char((n & 0x7f) | 0x80)
        n = n >> 7
    end
    out[#out + 1] = string.char(n)
end

local function readVarint(s, pos)
    local r, shift = 0, 0
    while true do
        local b = string.byte(s, pos)
        if b == nil then error("protocol: varint past the end") end
        pos = pos + 1
        if shift < 64 then r = r | ((b & 0x7f) << shift) end
        if b < 0x80 then return r, pos end
        shift = shift + 7
        if shift > 70 then error("protocol: varint too long") end
    end
end

local function toBytes(v)
    if v == nil then return "" end
    if type(v) == "string" then return v end
    if type(v) == "number" then
        local i = math.tointeger(v)
        return i and tostring(i) or tostring(v)
    end
    return tostring(v)
end

local encodeMessage

local function encodeValue(out, no, ftype, v)
    if type(ftype) == "table" then
        local body = encodeMessage(ftype, type(v) == "table" and v or {})
        varint(out, (no << 3) | 2)
        varint(out, #body)
        out[#out + 1] = body
    elseif ftype == "string" or ftype == "bytes" then
        local b = toBytes(v)
        varint(out, (no << 3) | 2)
        varint(out, #b)
        out[#out + 1] = b
    elseif ftype == "bool" then
        varint(out, no << 3)
        varint(out, (v == true or (type(v) == "number" and v ~= 0)) and 1 or 0)
    else -- int32 / int64
        varint(out, no << 3)
        varint(out, toInteger(v))
    end
end

encodeMessage = function(schema, tbl)
    local out = {}
    for _, f in ipairs(schema) do
        local no, name, ftype, repeated = f[1], f[2], f[3], f[4]
        local v = tbl[name]
        if repeated then
            if type(v) == "table" then
                for _, e in ipairs(v) do encodeValue(out, no, ftype, e) end
            end
        else
            encodeValue(out, no, ftype, v)
        end
    end
    return table.concat(out)
end

local decodeMessage

local function defaultOf(ftype)
    if type(ftype) == "table" then return decodeMessage(ftype, "") end
    if ftype == "string" or ftype == "bytes" then return "" end
    if ftype == "bool" then return false end
    return 0
end

decodeMessage = function(schema, s)
    local byNo = {}
    for _, f in ipairs(schema) do byNo[f[1]] = f end
    local t = {}
    local pos, len = 1, #s
    while pos <= len do
        local key
        key, pos = readVarint(s, pos)
        local no, wt = key >> 3, key & 7
        local v
        if wt == 0 then
            v, pos = readVarint(s, pos)
        elseif wt == 2 then
            local n
            n, pos = readVarint(s, pos)
            if n < 0 or pos + n - 1 > len then error("protocol: field past the end") end
            v = string.sub(s, pos, pos + n - 1)
            pos = pos + n
        elseif wt == 1 then
            pos = pos + 8
        elseif wt == 5 then
            pos = pos + 4
        else
            error("protocol: wire type " .. wt)
        end
        local f = byNo[no]
        if f ~= nil and v ~= nil then
            local ftype = f[3]
            if type(ftype) == "table" then
                v = decodeMessage(ftype, type(v) == "string" and v or "")
            elseif ftype == "bool" then
                v = v ~= 0 and v ~= ""
            elseif ftype == "int32" and type(v) == "number" then
                v = v & 0xffffffff
                if v >= 0x80000000 then v = v - 0x100000000 end
            end
            if f[4] then
                t[f[2]] = t[f[2]] or {}
                table.insert(t[f[2]], v)
            else
                t[f[2]] = v
            end
        end
    end
    for _, f in ipairs(schema) do
        if t[f[2]] == nil then
            if f[4] then t[f[2]] = {} else t[f[2]] = defaultOf(f[3]) end
        end
    end
    return t
end

-- The arguments C# passes (one C# object[] that reaches Lua as an array object, or nothing) as a Lua list.
local function toList(params)
    if params == nil then return {} end
    if type(params) == "table" then return params end
    local list = {}
    local ok, n = pcall(function() return params.Length end)
    if ok and type(n) == "number" then
        for i = 0, n - 1 do list[i + 1] = params[i] end
        return list
    end
    return { params }
end

-- ---- what C# calls ----

function ProtoHelper.getProtoId(name)
    local p = Protos[name]
    if p == nil then error("protocol: unknown message " .. tostring(name)) end
    return p.id
end

function ProtoHelper.getProtoName(id)
    local name = NameById[toInteger(id)]
    if name == nil then error("protocol: unknown message id " .. tostring(id)) end
    return name
end

-- Encodes a request from its arguments (in schema order, or a table by field name) and returns the bytes.
function ProtoHelper.encode(name, args)
    local p = Protos[name]
    if p == nil then error("protocol: unknown message " .. tostring(name)) end
    local schema = p.send
    local tbl = args or {}
    if tbl[1] ~= nil or next(tbl) == nil then
        tbl = {}
        for i, f in ipairs(schema) do tbl[f[2]] = args[i] end
    end
    return encodeMessage(schema, tbl)
end

-- Decodes a reply body (a binary Lua string) into a table.
function ProtoHelper.decode(name, bytes)
    local p = Protos[name]
    if p == nil then error("protocol: unknown message " .. tostring(name)) end
    return decodeMessage(p.recv, bytes or "")
end

-- getLuaSendData: encodes the request and leaves the bytes in LuaHelper.StringBuffer for C# to read.
function ProtoHelper.getSendPbData(name, params)
    local bytes = ProtoHelper.encode(name, toList(params))
    LuaHelper.StringBuffer = bytes
    return bytes
end

-- getLuaReceiveData: the reply's fields as a table.
function ProtoHelper.getReceiveMsgData(name, bytes)
    if type(bytes) ~= "string" then bytes = bytes ~= nil and tostring(bytes) or "" end
    return ProtoHelper.decode(name, bytes)
end

RegisterLuaData("protocol/protocolhelper", { ProtoHelper = ProtoHelper })
