// The server stand-ins on their own: each answer computed from the request, and the HTTP time source.
using System;
using System.Globalization;
using System.Net.Http;
using GameServer;
using Xunit;

public class GameServerTests
{
    static WireMessage Ask(Server s, int proto, WireWriter req) { return WireMessage.Decode(s.Answer(proto, req.ToArray())); }

    [Fact]
    public void TheLicenceCheckIsAlwaysRefused()
    {
        Server s = new Server("127.0.0.1", 0);
        WireMessage r = Ask(s, Protocol.PackageSign, new WireWriter().Str(1, "ch").Str(2, "ANYSIGN"));
        Assert.False(r.Message(1).Bool(1));
        Assert.Empty(r.Strings(2));
    }

    [Fact]
    public void CheckVersionComparesWithTheServersVersion()
    {
        Server s = new Server("127.0.0.1", 0) { CurrentVersion = 3, MinVersion = 2 };
        Func<string, WireMessage> check = v => Ask(s, Protocol.CheckVersion, new WireWriter().Str(1, "ch").Str(2, v)).Message(1);
        Assert.True(check("3").Bool(1));
        Assert.True(check("4").Bool(1));
        Assert.False(check("2").Bool(1));
        Assert.Equal(1, check("2").Int(2));
        Assert.Equal(2, check("1").Int(2));
    }

    [Fact]
    public void RegisterIsStablePerNameAndTheRankListIsSortedByScore()
    {
        Server s = new Server("127.0.0.1", 0);
        Func<string, int> reg = n => Ask(s, Protocol.Register, new WireWriter().Str(1, n)).Int(2);
        int a = reg("甲"), b = reg("乙");
        Assert.NotEqual(a, b);
        Assert.Equal(a, reg("甲"));
        Ask(s, Protocol.RankList, new WireWriter().Int(1, a).Int(2, 100));
        WireMessage r = Ask(s, Protocol.RankList, new WireWriter().Int(1, b).Int(2, 300));
        Assert.Equal(1, r.Int(2));
        Assert.Equal(new[] { "乙", "甲" }, r.Messages(3).ConvertAll(m => m.Str(2)).ToArray());
        Assert.Equal(new[] { 300, 100 }, r.Messages(3).ConvertAll(m => m.Int(3)).ToArray());
        r = Ask(s, Protocol.RankList, new WireWriter().Int(1, a).Int(2, 50));   // a lower score keeps the best
        Assert.Equal(2, r.Int(2));
    }

    [Fact]
    public void ChangeNameAnswersUnknownTooLongAndSameName()
    {
        Server s = new Server("127.0.0.1", 0);
        int id = Ask(s, Protocol.Register, new WireWriter().Str(1, "old")).Int(2);
        Func<int, string, WireMessage> change = (u, n) => Ask(s, Protocol.ChangeName, new WireWriter().Int(1, u).Str(2, n)).Message(1);
        Assert.Equal(0, change(999, "x").Int(2));
        Assert.Equal(1, change(id, "123456789").Int(2));
        Assert.Equal(2, change(id, "old").Int(2));
        Assert.True(change(id, "new").Bool(1));
        Assert.Equal(2, change(id, "new").Int(2));
    }

    [Fact]
    public void BillsAreIssuedPerRequestAndAcknowledged()
    {
        Server s = new Server("127.0.0.1", 0);
        Func<string> bill = () => Ask(s, Protocol.ReqBill, new WireWriter().Int(1, 5).Int(2, 1).Int(3, 600).Int(4, 1).Int(5, 2)).Str(2);
        string b1 = bill(), b2 = bill();
        Assert.NotEqual(b1, b2);
        Assert.True(Ask(s, Protocol.BillResult, new WireWriter().Str(1, b1).Int(2, 2)).Message(1).Bool(1));
        Assert.False(Ask(s, Protocol.BillResult, new WireWriter().Str(1, "nope").Int(2, 2)).Message(1).Bool(1));
    }

    [Fact]
    public void TheTimeSourceAnswersWithADateHeader()
    {
        using (TimeServer t = TimeServer.Start("127.0.0.1", 0))
        {
            t.Now = () => new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            HttpResponseMessage r = new HttpClient().GetAsync("http://127.0.0.1:" + t.Port + "/microservice/cityinfo?cityname=beijing").Result;
            Assert.Equal("Wed, 04 Mar 2026 05:06:07 GMT", r.Headers.Date.Value.ToString("r", CultureInfo.InvariantCulture));
            Assert.Equal("/microservice/cityinfo?cityname=beijing", t.Requests[0]);
        }
    }
}
