// Buying with real money through IAPPayment and the device's payment SDK. These tests begin behind the licence
// check (bDisableGame = 0 set by the test itself); the device never pays unless the test's own code says so.
using System;
using System.Collections.Generic;
using GameServer;
using UnityEngine;
using Xunit;
using static GameHost;

public class PaymentTests : IDisposable
{
    Server m_server;

    public void Dispose()
    {
        if (m_server != null) NetHost.Stop(m_server);
        else if (LuaManager.Instance != null) LuaManager.Instance.Destroy();
    }

    static IAPPayment Payment()
    {
        UpdateManager.bDisableGame = 0;   // behind the licence check
        UpdateManager.bUpdateGame = 0;
        IAPPayment.InitPayment();
        Engine.RunFrames(2);
        return IAPPayment.getInstance();
    }

    [Fact]
    public void AServerBilledPurchaseThatTheTestPaysIsConfirmedByTheServer()
    {
        m_server = NetHost.StartLuaAndServer();
        LuaConfig()["limitmoney"] = "0";   // every price above the limit: the server bill path
        Device.PaySucceedsForTest = true;
        List<IAPPayment.PayRes> results = new List<IAPPayment.PayRes>();
        Payment().Purchase(2, 1, (state, info) => results.Add(state));
        RunUntil(() => Device.Purchases.Count > 0);
        m_server.PayBillForTest(Device.Purchases[0].Split('|')[2]);   // the pay code carries the server's bill id
        RunUntil(() => results.Count > 0);

        Assert.Equal(new[] { IAPPayment.PayRes.Success }, results.ToArray());
        Assert.Equal(new[] { "ReqBill", "BillResult" }, m_server.Requests.ToArray());
        Assert.Single(Device.Purchases);
        Assert.Matches(@"^P002\|1\|\d+$", Device.Purchases[0]);   // the pay code carries the server's bill id
        Assert.Null(GameObject.Find("ui_loadingLayer"));
    }

    [Fact]
    public void AnUnpaidServerBillEndsAsAFailureWithoutAskingTheServerForTheResult()
    {
        m_server = NetHost.StartLuaAndServer();
        LuaConfig()["limitmoney"] = "0";
        List<IAPPayment.PayRes> results = new List<IAPPayment.PayRes>();
        Payment().Purchase(2, 1, (state, info) => results.Add(state));
        RunUntil(() => results.Count > 0);

        Assert.Equal(new[] { IAPPayment.PayRes.Fail }, results.ToArray());
        Assert.Equal(new[] { "ReqBill" }, m_server.Requests.ToArray());
        Assert.Null(GameObject.Find("ui_loadingLayer"));
    }
}
