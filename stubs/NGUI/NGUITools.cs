// Stand-in for NGUI's NGUITools helpers: adding children, (de)activating, depths, finding components, playing sounds.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    public static float soundVolume { get; set; } = 1f;
    public static bool mobile { get { return true; } }
    public static Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }
    public static string clipboard { get; set; } = "";

    /// <summary>A new empty child, on the parent's layer, with an identity local transform.</summary>
    public static GameObject AddChild(GameObject parent) { return AddChild(parent, true); }
    public static GameObject AddChild(GameObject parent, bool undo)
    {
        GameObject go = new GameObject();
        Attach(parent, go);
        return go;
    }
    /// <summary>An instance of the prefab as a child of the parent, with an identity local transform.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
        go.name = prefab.name;
        Attach(parent, go);
        return go;
    }
    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = AddChild(parent);
        go.name = typeof(T).Name;
        return go.AddComponent<T>();
    }
    static void Attach(GameObject parent, GameObject go)
    {
        if (parent == null) return;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    public static T AddMissingComponent<T>(this GameObject go) where T : Component
    {
        T c = go.FindOwn<T>();
        return c != null ? c : go.AddComponent<T>();
    }
    public static T AddWidget<T>(GameObject go) where T : UIWidget
    {
        T w = AddChild<T>(go);
        w.depth = CalculateNextDepth(go);
        return w;
    }
    public static BoxCollider AddWidgetCollider(GameObject go) { return AddWidgetCollider(go, false); }
    public static BoxCollider AddWidgetCollider(GameObject go, bool considerInactive)
    {
        if (go == null) return null;
        BoxCollider box = go.FindOwn<BoxCollider>() ?? go.AddComponent<BoxCollider>();
        UIWidget w = go.FindOwn<UIWidget>();
        if (w != null) { box.size = new Vector3(w.width, w.height, 0f); Vector2 po = w.pivotOffset; box.center = new Vector3((0.5f - po.x) * w.width, (0.5f - po.y) * w.height, 0f); }
        box.isTrigger = true;
        return box;
    }
    public static void UpdateWidgetCollider(GameObject go) { AddWidgetCollider(go); }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go == null ? null : go.transform; t != null; t = t.parent) { T c = t.gameObject.FindOwn<T>(); if (c != null) return c; }
        return null;
    }
    public static T FindInParents<T>(Transform trans) where T : Component { return trans == null ? null : FindInParents<T>(trans.gameObject); }
    public static GameObject GetRoot(GameObject go) { return go == null ? null : go.transform.root.gameObject; }
    public static string GetHierarchy(GameObject go)
    {
        if (go == null) return "";
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "\\" + path;
        return path;
    }
    public static bool IsChild(Transform parent, Transform child) { return child != null && parent != null && child.IsChildOf(parent); }

    /// <summary>Activates or deactivates the object.</summary>
    public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
    public static void SetActive(GameObject go, bool state, bool compatibilityMode) { if (go != null) go.SetActive(state); }
    public static void SetActiveSelf(GameObject go, bool state) { if (go != null && go.activeSelf != state) go.SetActive(state); }
    public static void SetActiveChildren(GameObject go, bool state) { if (go == null) return; foreach (Transform c in go.transform) c.gameObject.SetActive(state); }
    public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }
    public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }
    public static void SetLayer(GameObject go, int layer) { if (go == null) return; go.layer = layer; foreach (Transform c in go.transform) SetLayer(c.gameObject, layer); }

    public static void Destroy(UnityEngine.Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        UnityEngine.Object.Destroy(obj);
    }
    public static void DestroyImmediate(UnityEngine.Object obj) { if (obj != null) UnityEngine.Object.DestroyImmediate(obj); }
    public static void DestroyChildren(this Transform t) { foreach (Transform c in t) Destroy(c.gameObject); }

    public static void Broadcast(string funcName) { foreach (GameObject go in Engine.AllObjects()) if (go.activeInHierarchy) go.SendMessage(funcName, null, SendMessageOptions.DontRequireReceiver); }
    public static void Broadcast(string funcName, object param) { foreach (GameObject go in Engine.AllObjects()) if (go.activeInHierarchy) go.SendMessage(funcName, param, SendMessageOptions.DontRequireReceiver); }

    /// <summary>One more than the highest widget depth under the object.</summary>
    public static int CalculateNextDepth(GameObject go)
    {
        int depth = -1;
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Math.Max(depth, w.depth);
        return depth + 1;
    }
    public static int CalculateRaycastDepth(GameObject go) { UIWidget w = go.FindOwn<UIWidget>(); return w != null ? w.depth : int.MaxValue; }
    public static int AdjustDepth(GameObject go, int adjustment)
    {
        if (go == null) return 0;
        UIPanel p = go.FindOwn<UIPanel>();
        if (p != null) { foreach (UIPanel q in go.GetComponentsInChildren<UIPanel>(true)) q.depth += adjustment; return 1; }
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.depth += adjustment;
        return 2;
    }
    public static void BringForward(GameObject go) { AdjustDepth(go, 1000); NormalizeDepths(); }
    public static void PushBack(GameObject go) { AdjustDepth(go, -1000); NormalizeDepths(); }
    public static void NormalizeDepths() { NormalizeWidgetDepths(); NormalizePanelDepths(); }
    public static void NormalizeWidgetDepths()
    {
        List<UIWidget> all = new List<UIWidget>();
        foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(UIWidget))) all.Add((UIWidget)o);
        Normalize(all, w => w.depth, (w, d) => w.depth = d);
    }
    public static void NormalizePanelDepths()
    {
        List<UIPanel> all = new List<UIPanel>();
        foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(UIPanel))) all.Add((UIPanel)o);
        Normalize(all, p => p.depth, (p, d) => p.depth = d);
    }
    static void Normalize<T>(List<T> list, Func<T, int> get, Action<T, int> set)
    {
        list.Sort((a, b) => get(a).CompareTo(get(b)));
        int start = 0, last = list.Count > 0 ? get(list[0]) : 0;
        foreach (T t in list) { int d = get(t); if (d != last) { last = d; start++; } set(t, start); }
    }
    public static void MarkParentAsChanged(GameObject go) { }
    public static void ImmediatelyCreateDrawCalls(GameObject root) { }

    /// <summary>Plays a clip on a one-shot AudioSource (nothing is heard); returns the source.</summary>
    public static AudioSource PlaySound(AudioClip clip) { return PlaySound(clip, 1f, 1f); }
    public static AudioSource PlaySound(AudioClip clip, float volume) { return PlaySound(clip, volume, 1f); }
    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
    {
        if (clip == null || volume * soundVolume <= 0.01f) return null;
        Camera cam = Camera.main;
        GameObject host = cam != null ? cam.gameObject : null;
        if (host == null) return null;
        AudioSource s = host.FindOwn<AudioSource>() ?? host.AddComponent<AudioSource>();
        s.pitch = pitch;
        s.PlayOneShot(clip, volume * soundVolume);
        return s;
    }

    public static string EncodeColor(Color c) { return NGUIText.EncodeColor(c); }
    public static Color ParseColor(string text, int offset)
    {
        int r = Convert.ToInt32(text.Substring(offset, 2), 16), g = Convert.ToInt32(text.Substring(offset + 2, 2), 16), b = Convert.ToInt32(text.Substring(offset + 4, 2), 16);
        return new Color(r / 255f, g / 255f, b / 255f);
    }
    public static string StripSymbols(string text) { return NGUIText.StripSymbols(text); }
}
