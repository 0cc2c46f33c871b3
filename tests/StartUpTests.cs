/*
 * Checks start-up: booting creates the GameManager and GlobalGenerator objects and registers the
 * socket proxy and app mediator on the shared AppFacade, and the LuaLoader builds game classes by
 * name.
 */
using UnityEngine;
using Xunit;

public class StartUpTests
{
    [Fact]
    public void BootingScene0StartsTheFacadeOnce()
    {
        GameHost.Boot();
        Assert.NotNull(GameObject.Find("GameManager"));
        Assert.NotNull(GameObject.Find("GlobalGenerator").GetComponent<AppView>());
        AppFacade facade = AppFacade.Instance;
        Assert.True(facade.HasProxy(SocketProxy.NAME));
        Assert.True(facade.HasMediator(AppMediator.NAME));
        // After boot the START_UP command is gone, which is why the second StartUp call below
        // finds nothing to run.
        Assert.False(facade.HasCommand(NotiConst.START_UP));

        // a second start-up finds no START_UP command and registers nothing new
        facade.RemoveProxy(SocketProxy.NAME);
        facade.StartUp();
        Assert.False(facade.HasProxy(SocketProxy.NAME));
        // The proxy is registered again so the shared facade is left as boot made it.
        facade.RegisterProxy(new SocketProxy());
    }

    [Fact]
    public void TheLuaLoaderCreatesAGameClassByName()
    {
        GameHost.Boot();
        LuaLoader loader = GameObject.Find("LuaLoader").GetComponent<LuaLoader>();
        ExternClass info = loader.CreateInstance("VersionInfo");
        Assert.NotNull(info);
        Assert.Equal("VersionInfo", info.Call<string>("ToString"));
        DateManager.tickBegin();
        // tickBegin and tickEnd are called back to back, so the value tickEnd returns must lie
        // between 0 and 1.
        Assert.InRange(loader.CreateClass("DateManager").CallStatic<double>("tickEnd"), 0, 1);
    }
}
