// Stand-in for NGUI's tweens (UITweener, TweenPosition/Scale/Rotation/Alpha/Color), EventDelegate and AnimationOrTween.
// A tween runs over its duration in Update (real time unless ignoreTimeScale is off), then fires onFinished.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
    public enum Trigger { OnClick, OnHover, OnPress, OnHoverTrue, OnHoverFalse, OnPressTrue, OnPressFalse, OnActivate, OnActivateTrue, OnActivateFalse, OnDoubleClick, OnSelect, OnSelectTrue, OnSelectFalse }
    public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
    public enum EnableCondition { DoNothing = 0, EnableThenPlay, IgnoreDisabledState }
    public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable = 0, DisableAfterForward = 1 }
}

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
    public static bool IsValid(List<EventDelegate> list) { if (list != null) foreach (EventDelegate d in list) if (d != null && d.isValid) return true; return false; }
    public static EventDelegate Set(List<EventDelegate> list, Callback callback) { if (list == null) return null; EventDelegate d = new EventDelegate(callback); list.Clear(); list.Add(d); return d; }
    public static void Set(List<EventDelegate> list, EventDelegate del) { if (list == null) return; list.Clear(); list.Add(del); }
    public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null) return null;
        foreach (EventDelegate d in list) if (d != null && d.Equals(callback)) return d;
        EventDelegate n = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(n);
        return n;
    }
    public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev != null && ev.oneShot); }
    public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (list == null || ev == null) return;
        foreach (EventDelegate d in list) if (d != null && d.Equals(ev)) return;
        EventDelegate copy = new EventDelegate { m_callback = ev.m_callback, m_target = ev.m_target, m_methodName = ev.m_methodName, oneShot = oneShot };
        list.Add(copy);
    }
    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; i++) if (list[i] != null && list[i].Equals(callback)) { list.RemoveAt(i); return true; }
        return false;
    }
    public static bool Remove(List<EventDelegate> list, EventDelegate ev)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; i++) if (list[i] != null && list[i].Equals(ev)) { list.RemoveAt(i); return true; }
        return false;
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
    float m_amountPerDelta = 1000f;
    float m_direction = 1f;

    protected UITweener() { if (Engine.MakingBlank) m_enabled = false; }

    /// <summary>Fraction per second, signed by the direction.</summary>
    public float amountPerDelta { get { float a = duration > 0f ? 1f / duration : 1000f; return a * m_direction; } }
    public float tweenFactor { get { return m_factor; } set { m_factor = Mathf.Clamp01(value); } }
    public AnimationOrTween.Direction direction { get { return m_direction < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; } }
    bool AtEnd { get { return m_direction > 0f ? m_factor >= 1f : m_factor <= 0f; } }

    void Reset() { if (!m_started) { SetStartToCurrentValue(); SetEndToCurrentValue(); } }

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

    public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }
    public void SetOnFinished(EventDelegate del) { EventDelegate.Set(onFinished, del); }
    public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }
    public void AddOnFinished(EventDelegate del) { EventDelegate.Add(onFinished, del); }
    public void RemoveOnFinished(EventDelegate del) { EventDelegate.Remove(onFinished, del); }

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

    /// <summary>Plays toward the end (forward) or the start; a finished tween plays again.</summary>
    public void Play(bool forward)
    {
        m_direction = forward ? 1f : -1f;
        if (enabled && style == Style.Once && AtEnd && m_started) { m_factor = forward ? 0f : 1f; m_started = false; }
        enabled = true;
    }
    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }
    public void Play() { Play(true); }
    public void Toggle() { if (m_factor > 0f) m_direction = -1f; else m_direction = 1f; Play(m_direction > 0f); }
    /// <summary>Back to the start of the current direction; the value is put there at once.</summary>
    public void ResetToBeginning()
    {
        m_started = false;
        m_factor = m_direction < 0f ? 1f : 0f;
        Sample(m_factor, false);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);
    public virtual void SetStartToCurrentValue() { }
    public virtual void SetEndToCurrentValue() { }

    /// <summary>Gets or adds the tween on the object and starts it from the beginning over the duration.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.FindOwnComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.m_started = false;
        comp.m_factor = 0f;
        comp.m_direction = 1f;
        comp.duration = duration;
        comp.style = Style.Once;
        comp.eventReceiver = null;
        comp.callWhenFinished = null;
        comp.enabled = true;
        return comp;
    }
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
    public override void SetStartToCurrentValue() { from = value; }
    public override void SetEndToCurrentValue() { to = value; }
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos) { return Begin(go, duration, pos, false); }
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
    {
        TweenPosition c = Begin<TweenPosition>(go, duration);
        c.worldSpace = worldSpace;
        c.from = c.value;
        c.to = pos;
        if (duration <= 0f) { c.Sample(1f, true); c.enabled = false; }
        return c;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;
    public bool updateTable;
    public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }
    protected override void OnUpdate(float f, bool isFinished) { value = from * (1f - f) + to * f; }
    public override void SetStartToCurrentValue() { from = value; }
    public override void SetEndToCurrentValue() { to = value; }
    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale c = Begin<TweenScale>(go, duration);
        c.from = c.value;
        c.to = scale;
        if (duration <= 0f) { c.Sample(1f, true); c.enabled = false; }
        return c;
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public bool quaternionLerp;
    public Quaternion value { get { return transform.localRotation; } set { transform.localRotation = value; } }
    protected override void OnUpdate(float f, bool isFinished)
    {
        value = quaternionLerp ? Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), f)
            : Quaternion.Euler(new Vector3(Mathf.Lerp(from.x, to.x, f), Mathf.Lerp(from.y, to.y, f), Mathf.Lerp(from.z, to.z, f)));
    }
    public override void SetStartToCurrentValue() { from = value.eulerAngles; }
    public override void SetEndToCurrentValue() { to = value.eulerAngles; }
    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
    {
        TweenRotation c = Begin<TweenRotation>(go, duration);
        c.from = c.value.eulerAngles;
        c.to = rot.eulerAngles;
        if (duration <= 0f) { c.Sample(1f, true); c.enabled = false; }
        return c;
    }
}

/// <summary>Tweens the alpha of the object's widget or panel (or its renderer's material colour).</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
    public float value
    {
        get
        {
            UIRect r = gameObject.FindOwnComponent<UIRect>();
            if (r != null) return r.alpha;
            Renderer ren = gameObject.FindOwnComponent<Renderer>();
            return ren != null ? ren.material.color.a : 1f;
        }
        set
        {
            UIRect r = gameObject.FindOwnComponent<UIRect>();
            if (r != null) { r.alpha = value; return; }
            Renderer ren = gameObject.FindOwnComponent<Renderer>();
            if (ren != null) { Color c = ren.material.color; c.a = value; ren.material.color = c; }
        }
    }
    protected override void OnUpdate(float f, bool isFinished) { value = Mathf.Lerp(from, to, f); }
    public override void SetStartToCurrentValue() { from = value; }
    public override void SetEndToCurrentValue() { to = value; }
    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha c = Begin<TweenAlpha>(go, duration);
        c.from = c.value;
        c.to = alpha;
        if (duration <= 0f) { c.Sample(1f, true); c.enabled = false; }
        return c;
    }
}

/// <summary>Tweens the colour of the object's widget (or light, or renderer material).</summary>
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;
    public Color value
    {
        get
        {
            UIWidget w = gameObject.FindOwnComponent<UIWidget>();
            if (w != null) return w.color;
            Light l = gameObject.FindOwnComponent<Light>();
            if (l != null) return l.color;
            Renderer r = gameObject.FindOwnComponent<Renderer>();
            return r != null ? r.material.color : Color.white;
        }
        set
        {
            UIWidget w = gameObject.FindOwnComponent<UIWidget>();
            if (w != null) { w.color = value; return; }
            Light l = gameObject.FindOwnComponent<Light>();
            if (l != null) { l.color = value; return; }
            Renderer r = gameObject.FindOwnComponent<Renderer>();
            if (r != null) r.material.color = value;
        }
    }
    protected override void OnUpdate(float f, bool isFinished) { value = Color.Lerp(from, to, f); }
    public override void SetStartToCurrentValue() { from = value; }
    public override void SetEndToCurrentValue() { to = value; }
    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor c = Begin<TweenColor>(go, duration);
        c.from = c.value;
        c.to = color;
        if (duration <= 0f) { c.Sample(1f, true); c.enabled = false; }
        return c;
    }
}

/// <summary>Tweens a widget's width.</summary>
public class TweenWidth : UITweener
{
    public int from = 100;
    public int to = 100;
    public int value { get { UIWidget w = gameObject.FindOwnComponent<UIWidget>(); return w != null ? w.width : 0; } set { UIWidget w = gameObject.FindOwnComponent<UIWidget>(); if (w != null) w.width = value; } }
    protected override void OnUpdate(float f, bool isFinished) { value = Mathf.RoundToInt(from * (1f - f) + to * f); }
    public override void SetStartToCurrentValue() { from = value; }
    public override void SetEndToCurrentValue() { to = value; }
}

/// <summary>Tweens a widget's height.</summary>
public class TweenHeight : UITweener
{
    public int from = 100;
    public int to = 100;
    public int value { get { UIWidget w = gameObject.FindOwnComponent<UIWidget>(); return w != null ? w.height : 0; } set { UIWidget w = gameObject.FindOwnComponent<UIWidget>(); if (w != null) w.height = value; } }
    protected override void OnUpdate(float f, bool isFinished) { value = Mathf.RoundToInt(from * (1f - f) + to * f); }
    public override void SetStartToCurrentValue() { from = value; }
    public override void SetEndToCurrentValue() { to = value; }
}
