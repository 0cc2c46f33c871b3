// Stand-in for NGUI's tweens (UITweener, TweenPosition) and EventDelegate.
// A tween runs over its duration in Update (real time unless ignoreTimeScale is off), then fires onFinished.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A call to make later: a C# delegate, or a method named on a target component (found by name, like a message).
/// In the Resources index a button's list reads "UIButton.onClick = @objectPath Method" (the first MonoBehaviour listed on that object is the target).</summary>
[Serializable]
public class EventDelegate
{
    public delegate void Callback();
    Callback m_callback;
    [SerializeField] MonoBehaviour m_target;
    [SerializeField] string m_methodName;
    public bool oneShot;

    public EventDelegate() { }
    public EventDelegate(Callback call) { Set(call); }
    public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

    public MonoBehaviour target { get { return m_target ?? (m_callback != null ? m_callback.Target as MonoBehaviour : null); } set { m_target = value; m_callback = null; } }
    public string methodName { get { return m_methodName ?? (m_callback != null ? m_callback.Method.Name : null); } set { m_methodName = value; m_callback = null; } }
    public bool isValid { get { return m_callback != null || (!ReferenceEquals(m_target, null) && m_target != null && !string.IsNullOrEmpty(m_methodName)); } }
    public bool isEnabled { get { MonoBehaviour t = target; return isValid && (t == null || t.enabled); } }

    public void Set(Callback call) { m_callback = call; m_target = null; m_methodName = null; }
    public void Set(MonoBehaviour target, string methodName) { m_callback = null; m_target = target; m_methodName = methodName; }
    public void Clear() { m_callback = null; m_target = null; m_methodName = null; }

    /// <summary>Runs the call; returns false when there was nothing valid to run.</summary>
    public bool Execute()
    {
        if (m_callback != null)
        {
            MonoBehaviour mb = m_callback.Target as MonoBehaviour;
            if (!ReferenceEquals(mb, null) && mb == null) return false;
            m_callback();
            return true;
        }
        if (ReferenceEquals(m_target, null) || m_target == null || string.IsNullOrEmpty(m_methodName)) return false;
        return Engine.CallMessage(m_target, m_methodName, null);
    }

    public bool Equals(Callback call) { return m_callback != null && m_callback.Equals(call); }
    public override bool Equals(object obj)
    {
        if (obj == null) return !isValid;
        if (obj is Callback) return Equals((Callback)obj);
        EventDelegate d = obj as EventDelegate;
        if (d == null) return false;
        if (m_callback != null || d.m_callback != null) return m_callback != null && m_callback.Equals(d.m_callback);
        return ReferenceEquals(m_target, d.m_target) && m_methodName == d.m_methodName;
    }
    public override int GetHashCode() { return m_callback != null ? m_callback.GetHashCode() : (m_methodName ?? "").GetHashCode(); }
    public override string ToString() { return isValid ? (target != null ? target.GetType().Name + "/" : "") + methodName : "[delegate]"; }

    /// <summary>Runs every delegate of the list in order; one-shot ones are removed after running.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count;)
        {
            EventDelegate d = list[i];
            if (d == null) { list.RemoveAt(i); continue; }
            d.Execute();
            if (i >= list.Count) break;
            if (list[i] != d) continue;
            if (d.oneShot) { list.RemoveAt(i); continue; }
            i++;
        }
    }
}

/// <summary>Base of the tweens. A tween plays from its start (factor 0) to its end (factor 1) over duration seconds after
/// delay; Once tweens then disable themselves and fire onFinished (and eventReceiver.callWhenFinished). Re-enabling a
/// tween that finished plays it again in its current direction. Blank tweens made for placeholders start disabled.</summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
    public enum Style { Once, Loop, PingPong }

    public static UITweener current;
    public Method method = Method.Linear;
    public Style style = Style.Once;
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public bool steeperCurves;
    public int tweenGroup;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    public GameObject eventReceiver;
    public string callWhenFinished;

    bool m_started;
    float m_startTime;
    float m_factor;
    float m_direction = 1f;

    protected UITweener() { if (Engine.MakingBlank) m_enabled = false; }

    /// <summary>Fraction per second, signed by the direction.</summary>
    public float amountPerDelta { get { float a = duration > 0f ? 1f / duration : 1000f; return a * m_direction; } }
    bool AtEnd { get { return m_direction > 0f ? m_factor >= 1f : m_factor <= 0f; } }

    void OnEnable()
    {
        if (style == Style.Once && AtEnd && m_started) { m_factor = m_direction > 0f ? 0f : 1f; m_started = false; }
    }

    void Update()
    {
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float now = ignoreTimeScale ? Time.unscaledTime : Time.time;
        if (!m_started) { m_started = true; m_startTime = now + delay; }
        if (now < m_startTime) return;
        m_factor += amountPerDelta * dt;
        if (style == Style.Loop)
        {
            if (m_factor > 1f) m_factor -= Mathf.Floor(m_factor);
            else if (m_factor < 0f) m_factor += 1f - Mathf.Floor(m_factor + 1f);
        }
        else if (style == Style.PingPong)
        {
            if (m_factor > 1f) { m_factor = 1f - (m_factor - Mathf.Floor(m_factor)); m_direction = -m_direction; }
            else if (m_factor < 0f) { m_factor = -m_factor; m_factor -= Mathf.Floor(m_factor); m_direction = -m_direction; }
        }
        if (style == Style.Once && (duration == 0f || m_factor > 1f || m_factor < 0f)) m_factor = Mathf.Clamp01(m_factor);
        Sample(m_factor, false);
        if (style == Style.Once && AtEnd) Finish();
    }

    void Finish()
    {
        Sample(m_factor, true);
        enabled = false;
        UITweener before = current;
        current = this;
        try
        {
            EventDelegate.Execute(onFinished);
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
        }
        finally { current = before; }
    }

    /// <summary>Puts the value at factor f through the easing method.</summary>
    public void Sample(float factor, bool isFinished)
    {
        float v = Mathf.Clamp01(factor);
        switch (method)
        {
            case Method.EaseIn: v = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - v)); if (steeperCurves) v *= v; break;
            case Method.EaseOut: v = Mathf.Sin(0.5f * Mathf.PI * v); if (steeperCurves) { v = 1f - v; v = 1f - v * v; } break;
            case Method.EaseInOut: v = v - Mathf.Sin(v * 2f * Mathf.PI) / (2f * Mathf.PI); if (steeperCurves) { v = v * 2f - 1f; float s = Mathf.Sign(v); v = 1f - Mathf.Abs(v); v = 1f - v * v; v = s * v * 0.5f + 0.5f; } break;
            case Method.BounceIn: v = 1f - BounceOut(1f - v); break;
            case Method.BounceOut: v = BounceOut(v); break;
        }
        OnUpdate(v, isFinished);
    }
    static float BounceOut(float v)
    {
        if (v < 1f / 2.75f) return 7.5625f * v * v;
        if (v < 2f / 2.75f) { v -= 1.5f / 2.75f; return 7.5625f * v * v + 0.75f; }
        if (v < 2.5f / 2.75f) { v -= 2.25f / 2.75f; return 7.5625f * v * v + 0.9375f; }
        v -= 2.625f / 2.75f; return 7.5625f * v * v + 0.984375f;
    }

    protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public bool worldSpace;
    public Vector3 value
    {
        get { return worldSpace ? transform.position : transform.localPosition; }
        set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
    }
    protected override void OnUpdate(float f, bool isFinished) { value = from * (1f - f) + to * f; }
}
