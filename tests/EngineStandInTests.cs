// Tests of the engine, NGUI, iTween, Umeng and BsDiff stand-ins' behaviour that the game's scripts rely on.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class EngineStandInTests
{
    static void Fresh() { Engine.Init(GameHost.Root, Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"))); }

    class Recorder : MonoBehaviour
    {
        public List<string> Seen = new List<string>();
        void OnTriggerEnter(Collider c) { Seen.Add("enter " + c.name); }
        void OnTriggerExit(Collider c) { Seen.Add("exit " + c.name); }
        void Done() { Seen.Add("done"); }
        void DoneWith(object p) { Seen.Add("done " + p); }
        void Clicked(GameObject go) { Seen.Add("click " + go.name); }
    }

    [Fact]
    public void TriggersEnterAndExitWhenBoundsOverlap()
    {
        Fresh();
        GameObject a = new GameObject("a");
        a.AddComponent<BoxCollider>().isTrigger = true;
        Recorder ra = a.AddComponent<Recorder>();
        GameObject b = new GameObject("b");
        b.AddComponent<BoxCollider>();
        Recorder rb = b.AddComponent<Recorder>();
        b.transform.position = new Vector3(0, 0, 5);
        Engine.RunFrames(2);
        Assert.Empty(ra.Seen);
        b.transform.position = new Vector3(0, 0, 0.5f);
        Engine.RunFrames(3);
        Assert.Equal(new[] { "enter b" }, ra.Seen);
        Assert.Equal(new[] { "enter a" }, rb.Seen);
        b.transform.position = new Vector3(3, 0, 0);
        Engine.RunFrames(1);
        Assert.Equal(new[] { "enter b", "exit b" }, ra.Seen);
    }

    [Fact]
    public void TwoSolidCollidersSendNoTrigger()
    {
        Fresh();
        GameObject a = new GameObject("a");
        a.AddComponent<BoxCollider>();
        Recorder ra = a.AddComponent<Recorder>();
        GameObject b = new GameObject("b");
        b.AddComponent<SphereCollider>();
        Engine.RunFrames(2);
        Assert.Empty(ra.Seen);
    }

    [Fact]
    public void RaycastHitsNearestColliderInWorldSpace()
    {
        Fresh();
        GameObject near = new GameObject("near");
        near.AddComponent<BoxCollider>();
        near.transform.position = new Vector3(0, 0, 5);
        GameObject far = new GameObject("far");
        far.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
        far.transform.position = new Vector3(0, 0, 10);
        RaycastHit hit;
        Assert.True(Physics.Raycast(new Ray(Vector3.zero, Vector3.forward), out hit));
        Assert.Equal("near", hit.collider.name);
        Assert.Equal(4.5f, hit.distance, 3);
        Assert.Equal(2, Physics.RaycastAll(new Ray(Vector3.zero, Vector3.forward)).Length);
        Assert.False(Physics.Raycast(new Ray(Vector3.zero, Vector3.back)));
    }

    [Fact]
    public void CameraMainPrefersMainCameraTagAndProjectsPoints()
    {
        Fresh();
        GameObject other = new GameObject("other");
        other.AddComponent<Camera>();
        GameObject main = new GameObject("main") { tag = "MainCamera" };
        Camera cam = main.AddComponent<Camera>();
        Assert.Same(cam, Camera.main);
        Vector3 v = cam.WorldToViewportPoint(new Vector3(0, 0, 10));
        Assert.Equal(0.5f, v.x, 3);
        Assert.Equal(0.5f, v.y, 3);
        Vector3 back = cam.ScreenToWorldPoint(cam.WorldToScreenPoint(new Vector3(1, 2, 10)));
        Assert.Equal(1f, back.x, 2);
        Assert.Equal(2f, back.y, 2);
        Ray r = cam.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
        Assert.Equal(1f, r.direction.z, 3);
    }

    [Fact]
    public void AnimationClipPlaysForItsLength()
    {
        Fresh();
        GameObject go = new GameObject("anim");
        Animation anim = go.AddComponent<Animation>();
        Engine.RunFrames(1);
        anim.Play("run");
        Assert.True(anim.isPlaying);
        Engine.RunFrames(30, 1f / 60f);
        Assert.True(anim.IsPlaying("run"));
        Assert.InRange(anim["run"].normalizedTime, 0.45f, 0.55f);
        anim.Play("run");
        Assert.InRange(anim["run"].normalizedTime, 0.45f, 0.55f);
        Engine.RunFrames(40, 1f / 60f);
        Assert.False(anim.isPlaying);
        Assert.Equal(1f, anim["run"].normalizedTime, 3);
    }

    [Fact]
    public void PlayClipAtPointMakesAnObjectDestroyedAfterTheClip()
    {
        Fresh();
        AudioClip clip = new AudioClip { name = "hit", length = 0.5f };
        AudioSource.PlayClipAtPoint(clip, Vector3.one);
        Assert.NotNull(GameObject.Find("One shot audio"));
        Engine.RunFrames(20, 1f / 60f);
        Assert.NotNull(GameObject.Find("One shot audio"));
        Engine.RunFrames(20, 1f / 60f);
        Assert.Null(GameObject.Find("One shot audio"));
    }

    [Fact]
    public void TweenRunsOverDurationThenFiresOnFinished()
    {
        Fresh();
        GameObject go = new GameObject("tip");
        int finished = 0;
        TweenPosition tp = TweenPosition.Begin(go, 1f, new Vector3(0, 100, 0));
        tp.SetOnFinished(() => finished++);
        Engine.RunFrames(30, 1f / 60f);
        Assert.InRange(go.transform.localPosition.y, 40f, 60f);
        Assert.Equal(0, finished);
        Engine.RunFrames(40, 1f / 60f);
        Assert.Equal(100f, go.transform.localPosition.y, 3);
        Assert.Equal(1, finished);
        Assert.False(tp.enabled);
        // re-enabled with new ends, it plays again (as FightUIControll's distance tip does)
        tp.from = new Vector3(0, 100, 0);
        tp.to = new Vector3(0, -100, 0);
        tp.enabled = true;
        Engine.RunFrames(70, 1f / 60f);
        Assert.Equal(-100f, go.transform.localPosition.y, 3);
        Assert.Equal(2, finished);
    }

    [Fact]
    public void GridRepositionLaysChildrenInCells()
    {
        Fresh();
        GameObject g = new GameObject("Grid");
        UIGrid grid = g.AddComponent<UIGrid>();
        grid.arrangement = UIGrid.Arrangement.Vertical;
        grid.cellHeight = 50;
        for (int i = 0; i < 3; i++) grid.AddChild(new GameObject("item" + i).transform);
        Assert.Equal(3, grid.GetChildList().Count);
        Assert.Equal(-100f, grid.GetChild(2).localPosition.y, 3);
        grid.arrangement = UIGrid.Arrangement.Horizontal;
        grid.cellWidth = 80;
        grid.maxPerLine = 2;
        grid.repositionNow = true;
        Engine.RunFrames(1);
        Assert.Equal(80f, grid.GetChild(1).localPosition.x, 3);
        Assert.Equal(0f, grid.GetChild(2).localPosition.x, 3);
        Assert.Equal(-50f, grid.GetChild(2).localPosition.y, 3);
    }

    [Fact]
    public void ClickReachesEventListenerUnlessTheButtonIsDisabled()
    {
        Fresh();
        GameObject go = new GameObject("Button_sign");
        go.AddComponent<BoxCollider>();
        UIButton button = go.AddComponent<UIButton>();
        Recorder r = go.AddComponent<Recorder>();
        UIEventListener.Get(go).onClick = g => r.Seen.Add("click " + g.name);
        Assert.Same(UIEventListener.Get(go), UIEventListener.Get(go));
        Assert.True(UICamera.Click(go));
        button.isEnabled = false;
        Assert.False(UICamera.Click(go));
        Assert.Equal(new[] { "click Button_sign" }, r.Seen);
        Assert.Same(go, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
    }

    [Fact]
    public void ITweenMovesOverTimeThenSendsOncomplete()
    {
        Fresh();
        GameObject go = new GameObject("bullet");
        Recorder r = go.AddComponent<Recorder>();
        iTween.MoveBy(go, iTween.Hash("z", 10, "speed", 10f, "easetype", iTween.EaseType.linear, "oncomplete", "Done"));
        Engine.RunFrames(31, 1f / 60f);
        Assert.InRange(go.transform.position.z, 4.5f, 5.5f);
        Assert.Empty(r.Seen);
        Engine.RunFrames(40, 1f / 60f);
        Assert.Equal(10f, go.transform.position.z, 3);
        Assert.Equal(new[] { "done" }, r.Seen);

        GameObject target = new GameObject("target");
        Recorder rt = target.AddComponent<Recorder>();
        iTween.ScaleTo(go, iTween.Hash("x", 2, "y", 2, "time", 0.5f, "oncomplete", "DoneWith", "oncompletetarget", target, "oncompleteparams", 7));
        Engine.RunFrames(40, 1f / 60f);
        Assert.Equal(2f, go.transform.localScale.x, 3);
        Assert.Equal(new[] { "done 7" }, rt.Seen);
    }

    [Fact]
    public void ITweenPauseResumeAndStop()
    {
        Fresh();
        GameObject go = new GameObject("monster");
        iTween.MoveBy(go, iTween.Hash("amount", new Vector3(0, 0, 10), "time", 1f, "easetype", iTween.EaseType.linear));
        Engine.RunFrames(11, 1f / 60f);
        iTween.Pause(go);
        float z = go.transform.position.z;
        Engine.RunFrames(30, 1f / 60f);
        Assert.Equal(z, go.transform.position.z, 4);
        iTween.Resume(go);
        Engine.RunFrames(10, 1f / 60f);
        Assert.True(go.transform.position.z > z);
        iTween.Stop(go);
        z = go.transform.position.z;
        Engine.RunFrames(10, 1f / 60f);
        Assert.Equal(z, go.transform.position.z, 4);
        Assert.Equal(0, iTween.Count(go));
    }

    [Fact]
    public void UnknownJavaClassThrowsAndRegisteredOneAnswers()
    {
        Fresh();
        Assert.Throws<AndroidJavaException>(() => new AndroidJavaClass("com.example.Nobody"));
        AndroidJavaClass.Register("test.Echo", call => call.Member == "twice" ? (object)((int)call.Args[0] * 2) : null);
        try
        {
            Assert.Equal(42, new AndroidJavaClass("test.Echo").CallStatic<int>("twice", 21));
        }
        finally { AndroidJavaClass.Unregister("test.Echo"); }
    }

    [Fact]
    public void UnitySendMessageArrivesAtTheNextFrame()
    {
        Fresh();
        GameObject go = new GameObject("SDKPlugin");
        Recorder r = go.AddComponent<Recorder>();
        AndroidJavaClass.UnitySendMessage("SDKPlugin", "DoneWith", "init finished");
        Assert.Empty(r.Seen);
        Engine.RunFrames(1);
        Assert.Equal(new[] { "done init finished" }, r.Seen);
    }

    [Fact]
    public void UmengRecordsCallsAndReportsAMac()
    {
        Umeng.Analytics.ClearCalls();
        string info = Umeng.Analytics.GetDeviceInfo();
        Assert.Matches("\"mac\":\"([0-9a-f]{2}:){5}[0-9a-f]{2}\"", info);
        Umeng.GA.Pay(6, 5, 60);
        Assert.Contains("Pay(6, 5, 60)", Umeng.Analytics.Calls);
    }

    [Fact]
    public void BsDiffAppliesAPatch()
    {
        // old "ABCDEFGH" -> new "ABCDxyFGH!" : add 4 (diff 0), extra "xy", seek +1, add 3, extra "!"
        byte[] old = System.Text.Encoding.ASCII.GetBytes("ABCDEFGH");
        byte[] ctrl = Concat(Off(4), Off(2), Off(1), Off(3), Off(1), Off(0));
        byte[] diff = new byte[7];
        byte[] extra = System.Text.Encoding.ASCII.GetBytes("xy!");
        byte[] c = BZ(ctrl), d = BZ(diff), e = BZ(extra);
        byte[] patch = Concat(System.Text.Encoding.ASCII.GetBytes("BSDIFF40"), Off(c.Length), Off(d.Length), Off(10), c, d, e);
        MemoryStream output = new MemoryStream();
        BsDiff.BinaryPatchUtility.Apply(new MemoryStream(old), () => new MemoryStream(patch), output);
        Assert.Equal("ABCDxyFGH!", System.Text.Encoding.ASCII.GetString(output.ToArray()));
    }

    static byte[] Off(long v)
    {
        byte[] b = new byte[8];
        long m = Math.Abs(v);
        for (int i = 0; i < 8; i++) { b[i] = (byte)(m & 0xFF); m >>= 8; }
        if (v < 0) b[7] |= 0x80;
        return b;
    }
    static byte[] BZ(byte[] data)
    {
        MemoryStream m = new MemoryStream();
        using (var z = new ICSharpCode.SharpZipLib.BZip2.BZip2OutputStream(m)) z.Write(data, 0, data.Length);
        return m.ToArray();
    }
    static byte[] Concat(params byte[][] parts)
    {
        MemoryStream m = new MemoryStream();
        foreach (byte[] p in parts) m.Write(p, 0, p.Length);
        return m.ToArray();
    }
}
