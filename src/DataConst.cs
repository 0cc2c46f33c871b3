/*
 * Looks up a string constant by key in the const Lua table. Every call fetches the function
 * handles and column positions again and scans the rows in order, returning the value of the first
 * row whose key matches.
 */
using System.Collections.Generic;
using LuaInterface;

public class DataConst : XlsDataBase
{
    protected static string FILENAME = "const";
    protected static string LUANAME = PREFIX + "ld_const";
    public static string getConstValue(string key)
    {
        string valuecntname = "LuaData_const.getValuesCount";
        string valuename = "LuaData_const.getValue";
        string keysinfoname = "LuaData_const.getKeysInfo";
        LuaData luadata = LuaManager.Instance[LUANAME];
        LuaFunction valuecntfunc = luadata.getFunction(valuecntname);
        LuaFunction valuefunc = luadata.getFunction(valuename);
        LuaFunction keysinfofunc = luadata.getFunction(keysinfoname);
        object[] valuecnt = valuecntfunc.Call();
        object[] keysinfos = keysinfofunc.Call();
        Dictionary<string, int> keyinfo = XlsDataBase.getKeysInfo(keysinfos);
        int idindex = keyinfo["id"];
        int keyindex = keyinfo["key"];
        int valueindex = keyinfo["value"];
        // Rows are numbered from 1; the count is parsed again on each pass. No match returns
        // string.Empty, which callers such as getUnitCount treat as unparsable.
        for (int i = 1; i <= int.Parse(valuecnt[0].ToString()); i++)
        {
            object[] values = valuefunc.Call(i);
            if (values[keyindex].ToString() == key)
            {
                return values[valueindex].ToString();
            }
        }
        return string.Empty;
    }
}
