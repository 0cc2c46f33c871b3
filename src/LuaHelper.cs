using System;

/// <summary>
/// What the Lua protocol helper hands back to C#: ProtoHelper.getSendPbData leaves the encoded message
/// here (LuaManager.getLuaSendData reads it after the call).
/// </summary>
public class LuaHelper
{
    public static byte[] StringBuffer
    {
        get;
        set;
    }
}
