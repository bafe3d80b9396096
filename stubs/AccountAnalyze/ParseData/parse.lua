-- Stand-in for the account-analysis server's statement script (ParseData/parse.lua, served
-- packed as ParseData.tar.gz). parseWithText(text, counterId, wtid) reads a settlement statement
-- laid out as a CTP statement (title, "caption：value" pairs, "|"-separated tables) and returns a
-- JSON array of sections {segment, attr, val}: the title's section holds the client's pairs,
-- 资金状况 one row of its pairs, each table its header captions and rows (totals skipped).
-- Every counter id (1 CTP, 2 UFX, 3 KSFT, 4 FIX) is read in this layout.

local SECTIONS = { "资金状况", "出入金明细", "成交记录", "平仓明细", "持仓明细" }
local COLON = "："

local function trim(s)
  s = s:gsub("\227\128\128", " ")
  return (s:gsub("^%s+", ""):gsub("%s+$", ""))
end

-- The caption's Chinese part: ASCII letters, digits, punctuation and spaces are dropped.
local function caption(s)
  return (s:gsub("[%w%p%s]", ""))
end

local function startsWith(s, prefix)
  return s:sub(1, #prefix) == prefix
end

local function sectionOf(line)
  for _, name in ipairs(SECTIONS) do
    if startsWith(line, name) then
      return name
    end
  end
  return nil
end

-- "caption English：value  caption English：value" into captions and values.
local function pairsOf(line, attr, val)
  local pos = 1
  while true do
    local c = line:find(COLON, pos, true)
    if not c then
      return
    end
    local label = caption(line:sub(pos, c - 1))
    local rest = line:sub(c + #COLON)
    local lead, value = rest:match("^(%s*)(%S*)")
    if label ~= "" then
      attr[#attr + 1] = label
      val[#val + 1] = value
    end
    pos = c + #COLON + #lead + #value
  end
end

local function cells(line)
  local out = {}
  local body = line:match("^|(.*)|%s*$") or line:sub(2)
  for cell in (body .. "|"):gmatch("(.-)|") do
    out[#out + 1] = trim(cell)
  end
  return out
end

local function hasChinese(s)
  return s:find("[\228-\233]") ~= nil
end

local function quote(s)
  s = tostring(s):gsub('[%c"\\]', function(ch)
    if ch == '"' then return '\\"' end
    if ch == "\\" then return "\\\\" end
    return string.format("\\u%04x", ch:byte())
  end)
  return '"' .. s .. '"'
end

local function array(list, encode)
  local parts = {}
  for i, v in ipairs(list) do
    parts[i] = encode(v)
  end
  return "[" .. table.concat(parts, ",") .. "]"
end

local function encodeSection(s)
  local val
  if s.rows then
    val = array(s.rows, function(row) return array(row, quote) end)
  else
    val = array(s.val, quote)
  end
  return "{" .. '"segment":' .. quote(s.segment) .. ',"attr":' .. array(s.attr, quote) .. ',"val":' .. val .. "}"
end

function parseWithText(text, counterId, wtid)
  local sections = {}
  local current = nil
  for raw in (tostring(text) .. "\n"):gmatch("(.-)\r?\n") do
    local line = trim(raw)
    local name = sectionOf(line)
    if line:find("交易结算单", 1, true) and not current then
      current = { segment = line, attr = {}, val = {} }
      sections[#sections + 1] = current
    elseif name then
      current = { segment = name, attr = {}, val = {} }
      if name ~= "资金状况" then
        current.rows = {}
        current.header = false
      end
      local currency = line:match("币种" .. COLON .. "(%S+)")
      if currency then
        current.attr[#current.attr + 1] = "币种"
        current.val[#current.val + 1] = currency
      end
      sections[#sections + 1] = current
    elseif current and startsWith(line, "|") then
      if current.rows then
        local row = cells(line)
        if not current.header then
          current.attr = row
          current.header = true
        elseif hasChinese(table.concat(row)) or row[1]:find("%d") then
          if not startsWith(row[1], "共") then
            current.rows[#current.rows + 1] = row
          end
        end
      end
    elseif current and line:find(COLON, 1, true) then
      pairsOf(line, current.attr, current.val)
    end
  end
  local out = {}
  for _, s in ipairs(sections) do
    out[#out + 1] = encodeSection(s)
  end
  return "[" .. table.concat(out, ",") .. "]"
end
