// Stand-in for iTween (the tweening library): Hash and the called tweens (MoveTo/MoveBy/ScaleTo/ScaleBy/RotateBy,
// Stop/Pause/Resume). Each tween is an iTween component on the object, run over its time by the frame loop;
// when it ends, oncomplete is sent with SendMessage (and oncompleteparams) to oncompletetarget, or to the tweened object.
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

[NoBlankComponent]
public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart,
        easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo,
        easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, bounce, easeInBounce,
        easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, elastic, easeInElastic, easeOutElastic,
        easeInOutElastic, punch
    }
    public enum LoopType { none, loop, pingPong }

    public static class Defaults
    {
        public static float time = 1f;
        public static float delay = 0f;
        public static EaseType easeType = EaseType.easeOutExpo;
        public static LoopType loopType = LoopType.none;
        public static Space space = Space.Self;
        public static bool isLocal = false;
    }

    // ---- the tween this component runs ----
    public string type = "";
    public string method = "";
    public float time, delay;
    public EaseType easeType;
    public LoopType loopType;
    public bool isPaused;

    Hashtable m_args;
    bool m_started, m_stopped, m_reverse, m_ignoreTimeScale, m_local;
    float m_delayLeft, m_running;
    Space m_space;
    Vector3 m_from, m_to, m_appliedBy;

    // ---- statics: argument table ----
    /// <summary>Pairs of name, value into a Hashtable (names lower-cased, as iTween reads them).</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0) { Debug.LogError("Tween Error: Hash requires an even number of arguments!"); return null; }
        // Names are lower-cased and a repeated name overwrites the earlier value in this stub,
        // while iTween's own Hash adds each pair as given with Hashtable.Add, so a repeated name
        // throws there.
        for (int i = 0; i < args.Length - 1; i += 2) h[args[i].ToString().ToLowerInvariant()] = args[i + 1];
        return h;
    }

    // ---- statics: the tweens ----
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
    public static void ScaleBy(GameObject target, Hashtable args) { Launch(target, args, "scale", "by"); }
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, "rotate", "by"); }

    static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        if (target == null || args == null) return;
        // A new tween of a kind replaces a running (not paused) one of the same kind on the object.
        foreach (iTween t in target.GetComponents<iTween>())
            if (!t.m_stopped && !t.isPaused && t.type == type) t.Dispose();
        iTween tw = target.AddComponent<iTween>();
        tw.Setup(args, type, method);
    }

    // ---- statics: control ----
    static iTween[] On(GameObject go) { return go == null ? new iTween[0] : go.GetComponents<iTween>(); }

    public static void Stop(GameObject target) { foreach (iTween t in On(target)) t.Dispose(); }
    public static void Pause(GameObject target) { foreach (iTween t in On(target)) if (!t.m_stopped) t.isPaused = true; }
    public static void Resume(GameObject target) { foreach (iTween t in On(target)) t.isPaused = false; }

    // ---- one tween ----
    void Setup(Hashtable args, string type, string method)
    {
        m_args = args;
        this.type = type;
        this.method = method;
        delay = args.Contains("delay") ? F(args["delay"]) : Defaults.delay;
        m_delayLeft = delay;
        easeType = args.Contains("easetype") ? ParseEase(args["easetype"]) : Defaults.easeType;
        loopType = args.Contains("looptype") ? ParseLoop(args["looptype"]) : Defaults.loopType;
        m_ignoreTimeScale = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"];
        m_local = args.Contains("islocal") ? (bool)args["islocal"] : Defaults.isLocal;
        m_space = args.Contains("space") ? (Space)args["space"] : Defaults.space;
        time = args.Contains("time") ? F(args["time"]) : Defaults.time;
    }

    static float F(object o)
    {
        if (o is float) return (float)o;
        return Convert.ToSingle(o, CultureInfo.InvariantCulture);
    }

    static EaseType ParseEase(object o)
    {
        if (o is EaseType) return (EaseType)o;
        EaseType e;
        return Enum.TryParse(o.ToString(), true, out e) ? e : Defaults.easeType;
    }
    static LoopType ParseLoop(object o)
    {
        if (o is LoopType) return (LoopType)o;
        LoopType l;
        return Enum.TryParse(o.ToString(), true, out l) ? l : LoopType.none;
    }

    Vector3 Current
    {
        get
        {
            switch (type)
            {
                case "move": return m_local ? transform.localPosition : transform.position;
                case "scale": return transform.localScale;
            }
            return Vector3.zero;
        }
    }

    /// <summary>Target from a Vector3/Transform argument and x/y/z overrides.</summary>
    Vector3 Target(Vector3 start, string vecKey, Func<Transform, Vector3> fromTransform)
    {
        Vector3 v = start;
        if (m_args.Contains(vecKey))
        {
            object o = m_args[vecKey];
            if (o is Transform) v = fromTransform((Transform)o);
            else if (o is Vector3) v = (Vector3)o;
            else if (o is Vector2) v = new Vector3(((Vector2)o).x, ((Vector2)o).y, start.z);
        }
        if (m_args.Contains("x")) v.x = F(m_args["x"]);
        if (m_args.Contains("y")) v.y = F(m_args["y"]);
        if (m_args.Contains("z")) v.z = F(m_args["z"]);
        return v;
    }

    Vector3 Amount(Vector3 start)
    {
        Vector3 a = start;
        if (m_args.Contains("amount")) a = (Vector3)m_args["amount"];
        if (m_args.Contains("x")) a.x = F(m_args["x"]);
        if (m_args.Contains("y")) a.y = F(m_args["y"]);
        if (m_args.Contains("z")) a.z = F(m_args["z"]);
        return a;
    }

    /// <summary>Captures start and end values when the delay is over; "speed" turns the distance into a time.</summary>
    void Begin()
    {
        m_started = true;
        m_appliedBy = Vector3.zero;
        float distance = 0f;
        switch (type + method)
        {
            case "moveto":
                m_from = Current;
                m_to = Target(m_from, "position", t => m_local ? t.localPosition : t.position);
                distance = (m_to - m_from).magnitude;
                break;
            case "moveby":
                m_from = Vector3.zero;
                m_to = Amount(Vector3.zero);
                distance = m_to.magnitude;
                break;
            case "scaleto":
                m_from = Current;
                m_to = Target(m_from, "scale", t => t.localScale);
                distance = (m_to - m_from).magnitude;
                break;
            case "scaleby":
                // the factor: "amount", else a Vector3 "scale", else one; x/y/z override it
                m_from = Current;
                m_to = Vector3.Scale(m_from, Amount(m_args["scale"] is Vector3 ? (Vector3)m_args["scale"] : Vector3.one));
                distance = (m_to - m_from).magnitude;
                break;
            case "rotateby":
                // RotateBy's amount counts whole turns: 1 is 360 degrees.
                m_from = Vector3.zero;
                m_to = Amount(Vector3.zero) * 360f;
                distance = m_to.magnitude;
                break;
        }
        if (m_args.Contains("speed")) time = distance / F(m_args["speed"]);
        Callback("onstart");
    }

    void Update()
    {
        if (m_stopped || isPaused) return;
        float dt = m_ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!m_started)
        {
            if (m_delayLeft > 0f) { m_delayLeft -= dt; if (m_delayLeft > 0f) return; dt = -m_delayLeft; }
            Begin();
        }
        m_running += dt;
        float p = time == 0f ? 1f : m_running / time;
        if (p >= 1f)
        {
            Apply(m_reverse ? 0f : 1f);
            Callback("onupdate");
            Complete();
            return;
        }
        Apply(Ease(easeType, m_reverse ? 1f - p : p));
        Callback("onupdate");
    }

    void Complete()
    {
        switch (loopType)
        {
            case LoopType.loop:
                m_running = 0f;
                if (method == "by") m_appliedBy = Vector3.zero;
                else Apply(0f);
                Callback("oncomplete");
                return;
            case LoopType.pingPong:
                m_running = 0f;
                m_reverse = !m_reverse;
                Callback("oncomplete");
                return;
        }
        Dispose();
        Callback("oncomplete");
    }

    /// <summary>Puts the tweened property at eased fraction e (by tweens move by the change since the last step).</summary>
    void Apply(float e)
    {
        Vector3 v = m_from + (m_to - m_from) * e;
        switch (type + method)
        {
            case "moveto":
                if (m_local) transform.localPosition = v; else transform.position = v;
                break;
            case "moveby":
                transform.Translate(v - m_appliedBy, m_space);
                m_appliedBy = v;
                break;
            case "scaleto":
            case "scaleby":
                transform.localScale = v;
                break;
            case "rotateby":
                transform.Rotate(v - m_appliedBy, m_space);
                m_appliedBy = v;
                break;
        }
    }

    /// <summary>Sends a callback named in the arguments: SendMessage to its target (default: the tweened object) with its params.</summary>
    void Callback(string which)
    {
        if (m_args == null || !m_args.Contains(which)) return;
        object fn = m_args[which];
        object param = m_args.Contains(which + "params") ? m_args[which + "params"] : null;
        GameObject target = m_args.Contains(which + "target") ? m_args[which + "target"] as GameObject : null;
        if (target == null) target = gameObject;
        if (fn is string)
        {
            if (target != null) target.SendMessage((string)fn, param, SendMessageOptions.DontRequireReceiver);
        }
        else Debug.LogError("iTween Error: Callback method references must be passed as a String!");
    }

    void Dispose()
    {
        if (m_stopped) return;
        m_stopped = true;
        Destroy(this);
    }

    // ---- easing (Penner's curves on 0..1; values outside 0..1 are extrapolated) ----
    public static float Ease(EaseType t, float v)
    {
        const float s = 1.70158f;
        switch (t)
        {
            case EaseType.linear: return v;
            case EaseType.easeInQuad: return v * v;
            case EaseType.easeOutQuad: return -v * (v - 2f);
            case EaseType.easeInOutQuad: v *= 2f; return v < 1f ? 0.5f * v * v : -0.5f * ((v - 1f) * (v - 3f) - 1f);
            case EaseType.easeInCubic: return v * v * v;
            case EaseType.easeOutCubic: v -= 1f; return v * v * v + 1f;
            case EaseType.easeInOutCubic: v *= 2f; if (v < 1f) return 0.5f * v * v * v; v -= 2f; return 0.5f * (v * v * v + 2f);
            case EaseType.easeInQuart: return v * v * v * v;
            case EaseType.easeOutQuart: v -= 1f; return -(v * v * v * v - 1f);
            case EaseType.easeInOutQuart: v *= 2f; if (v < 1f) return 0.5f * v * v * v * v; v -= 2f; return -0.5f * (v * v * v * v - 2f);
            case EaseType.easeInQuint: return v * v * v * v * v;
            case EaseType.easeOutQuint: v -= 1f; return v * v * v * v * v + 1f;
            case EaseType.easeInOutQuint: v *= 2f; if (v < 1f) return 0.5f * v * v * v * v * v; v -= 2f; return 0.5f * (v * v * v * v * v + 2f);
            case EaseType.easeInSine: return 1f - Mathf.Cos(v * Mathf.PI / 2f);
            case EaseType.easeOutSine: return Mathf.Sin(v * Mathf.PI / 2f);
            case EaseType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * v) - 1f);
            case EaseType.easeInExpo: return Mathf.Pow(2f, 10f * (v - 1f));
            case EaseType.easeOutExpo: return -Mathf.Pow(2f, -10f * v) + 1f;
            case EaseType.easeInOutExpo: v *= 2f; if (v < 1f) return 0.5f * Mathf.Pow(2f, 10f * (v - 1f)); v -= 1f; return 0.5f * (-Mathf.Pow(2f, -10f * v) + 2f);
            case EaseType.easeInCirc: return -(Mathf.Sqrt(Math.Max(0f, 1f - v * v)) - 1f);
            case EaseType.easeOutCirc: v -= 1f; return Mathf.Sqrt(Math.Max(0f, 1f - v * v));
            case EaseType.easeInOutCirc: v *= 2f; if (v < 1f) return -0.5f * (Mathf.Sqrt(Math.Max(0f, 1f - v * v)) - 1f); v -= 2f; return 0.5f * (Mathf.Sqrt(Math.Max(0f, 1f - v * v)) + 1f);
            case EaseType.spring: { float c = Mathf.Clamp01(v); c = (Mathf.Sin(c * Mathf.PI * (0.2f + 2.5f * c * c * c)) * Mathf.Pow(1f - c, 2.2f) + c) * (1f + 1.2f * (1f - c)); return c; }
            case EaseType.easeInBounce: return 1f - Bounce(1f - v);
            case EaseType.bounce:
            case EaseType.easeOutBounce: return Bounce(v);
            case EaseType.easeInOutBounce: return v < 0.5f ? (1f - Bounce(1f - v * 2f)) * 0.5f : Bounce(v * 2f - 1f) * 0.5f + 0.5f;
            case EaseType.easeInBack: return v * v * ((s + 1f) * v - s);
            case EaseType.easeOutBack: v -= 1f; return v * v * ((s + 1f) * v + s) + 1f;
            case EaseType.easeInOutBack: { float s2 = s * 1.525f; v *= 2f; if (v < 1f) return 0.5f * (v * v * ((s2 + 1f) * v - s2)); v -= 2f; return 0.5f * (v * v * ((s2 + 1f) * v + s2) + 2f); }
            case EaseType.easeInElastic: if (v <= 0f || v >= 1f) return v; v -= 1f; return -(Mathf.Pow(2f, 10f * v) * Mathf.Sin((v - 0.075f) * (2f * Mathf.PI) / 0.3f));
            case EaseType.elastic:
            case EaseType.easeOutElastic: if (v <= 0f || v >= 1f) return v; return Mathf.Pow(2f, -10f * v) * Mathf.Sin((v - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
            case EaseType.easeInOutElastic:
                if (v <= 0f || v >= 1f) return v;
                v *= 2f;
                if (v < 1f) { v -= 1f; return -0.5f * Mathf.Pow(2f, 10f * v) * Mathf.Sin((v - 0.1125f) * (2f * Mathf.PI) / 0.45f); }
                v -= 1f; return Mathf.Pow(2f, -10f * v) * Mathf.Sin((v - 0.1125f) * (2f * Mathf.PI) / 0.45f) * 0.5f + 1f;
            case EaseType.punch: if (v <= 0f || v >= 1f) return 0f; return Mathf.Pow(2f, -10f * v) * Mathf.Sin((v - 0.075f) * (2f * Mathf.PI) / 0.3f);
        }
        return v;
    }

    static float Bounce(float v)
    {
        if (v < 1f / 2.75f) return 7.5625f * v * v;
        if (v < 2f / 2.75f) { v -= 1.5f / 2.75f; return 7.5625f * v * v + 0.75f; }
        if (v < 2.5f / 2.75f) { v -= 2.25f / 2.75f; return 7.5625f * v * v + 0.9375f; }
        v -= 2.625f / 2.75f; return 7.5625f * v * v + 0.984375f;
    }
}
