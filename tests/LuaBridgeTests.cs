// The uLua bridge rules the game's jobs rest on, on a fresh Lua state whose LuaPath() is a temp folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LuaInterface;
using SimpleFramework;
using UnityEngine;
using Xunit;

public class LuaBridgeTests : IDisposable
{
    readonly List<string> m_log = new List<string>();
    readonly Action<string> m_oldOutput;
    readonly LuaScriptMgr m_mgr;

    public LuaBridgeTests()
    {
        Engine.Init(GameHost.Root, Path.Combine(Path.GetTempPath(), "lua-test-" + Guid.NewGuid().ToString("N")));
        Directory.CreateDirectory(Util.LuaPath());
        m_oldOutput = UnityEngine.Debug.Output;
        UnityEngine.Debug.Output = s => m_log.Add(s);
        LuaManager.newInstance();
        m_mgr = LuaManager.Instance.getMgr();
    }

    public void Dispose()
    {
        if (LuaManager.Instance != null) LuaManager.Instance.Destroy();
        UnityEngine.Debug.Output = m_oldOutput;
    }

    object[] Run(string name, string code)
    {
        File.WriteAllText(Util.LuaPath() + name + ".lua", code);
        return m_mgr.DoFile(name);
    }

    [Fact]
    public void ValuesReachCSharpAsDoubleStringBooleanAndTableKeysAsStringOrDouble()
    {
        object[] r = Run("values", "return 3, 2.5, 'x', true, nil, {10, 20, 30, name = 'n'}");
        Assert.Equal(new object[] { 3.0, 2.5, "x", true, null }, new ArrayList(r).GetRange(0, 5).ToArray());
        LuaTable t = (LuaTable)r[5];
        Assert.Equal("LuaTable", t.GetType().Name);
        Assert.Equal(3, t.Count);
        Assert.Equal(20.0, t[2]);
        Assert.Equal("n", t["name"]);
        ArrayList keys = new ArrayList(t.Keys);
        Assert.Equal(new object[] { 1.0, 2.0, 3.0, "name" }, keys.ToArray());
        t[(object)4.0] = "four";          // a Double key read from Keys addresses the array part
        Assert.Equal(4, t.Count);
        Assert.Equal("four", t[4]);
    }

    [Fact]
    public void LuaDataRegisteredFromLuaIsFoundByLuaManager()
    {
        Run("mod", @"
            Runs = (Runs or 0) + 1
            local d = LuaData.New('mod')
            d:setFunction('Mod.add', function(a, b) return a + b, d.Name end)
            d:setTable('Mod', { k = 1 })
            LuaManager.Instance:set_Item('mod', d)");
        LuaData data = LuaManager.Instance["mod"];
        Assert.NotNull(data);
        Assert.Equal(new object[] { 5.0, "mod" }, LuaManager.callFunction("mod", "Mod.add", 2, 3));
        Assert.Equal(1.0, data.getTable("Mod")["k"]);
        Assert.Null(m_mgr.DoFile("mod"));   // a file runs only once, DoFile'd or require'd
        Assert.Equal(1.0, m_mgr.DoString("require 'mod' return Runs")[0]);
    }

    [Fact]
    public void ACSharpObjectRoundTripsThroughLuaAsTheSameObject()
    {
        Run("echo", "function Echo(a, b) return a, rawequal(a, b), a == LuaManager.Instance end");
        object[] r = m_mgr.GetLuaFunction("Echo").Call(LuaManager.Instance, LuaManager.Instance);
        Assert.Same(LuaManager.Instance, r[0]);
        Assert.Equal(true, r[1]);
        Assert.Equal(true, r[2]);
        LuaFunction f1 = m_mgr.GetLuaFunction("Echo"), f2 = m_mgr.GetLuaFunction("Echo");
        Assert.True(f1.Equals(f2));
        Assert.Equal(f1.GetHashCode(), f2.GetHashCode());
    }

    [Fact]
    public void MissingFunctionsAndLuaErrorsAreLoggedNotThrown()
    {
        Run("bad", @"
            local d = LuaData.New('bad')
            d:setFunction('boom', function() error('kaboom') end)
            LuaManager.Instance:set_Item('bad', d)
            local ok, err = pcall(LuaData.New)       -- a C# luaL_error is a catchable Lua error
            BadResult = ok, err");
        Assert.Null(LuaManager.Instance["bad"].callFunction("nope"));
        Assert.Contains(m_log, s => s.Contains("callFunction function null:nope"));
        Assert.Null(LuaManager.callFunction("bad", "boom"));
        Assert.Contains(m_log, s => s.Contains("kaboom") && s.Contains("stack traceback"));
        Assert.Contains("invalid arguments", (string)m_mgr.DoString("return select(2, pcall(LuaData.New))")[0]);
        Assert.False(m_mgr.IsFuncExists("Nope.fn"));
        Assert.Null(m_mgr.GetLuaFunction("Nope.fn"));
    }

    [Fact]
    public void BinaryStringsCrossBothWays()
    {
        Run("bytes", "function Len(s) return #s, s:byte(3) end  LuaHelper.StringBuffer = '\\0\\1\\255'");
        Assert.Equal(new byte[] { 0, 1, 255 }, LuaHelper.StringBuffer);
        object[] r = m_mgr.GetLuaFunction("Len").Call(new LuaStringBuffer(new byte[] { 7, 0, 200 }));
        Assert.Equal(new object[] { 3.0, 200.0 }, r);
    }

    [Fact]
    public void UtilCallMethodCallsTheLuaGlobal()
    {
        Run("network", "Network = {} function Network.OnSocket(code, buf) return code + 1, buf end");
        object payload = new object();
        object[] r = Util.CallMethod("Network", "OnSocket", 41, payload);
        Assert.Equal(42.0, r[0]);
        Assert.Same(payload, r[1]);
    }
}
