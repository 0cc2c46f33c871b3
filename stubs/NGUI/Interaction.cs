// Stand-in for NGUI's interactive side: UIEventListener, UIButton, UICamera (the host's clicks and drags), UIInput,
// UIProgressBar/UISlider, UIScrollView/UIDragScrollView and UIGrid (Reposition lays the children out in cells).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }

/// <summary>Event hooks a host click or drag calls: NGUI sends OnClick/OnPress/OnDrag... to the touched object and this
/// turns them into the delegates the game assigns.</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void FloatDelegate(GameObject go, float delta);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public delegate void ObjectDelegate(GameObject go, GameObject obj);
    public delegate void KeyCodeDelegate(GameObject go, KeyCode key);

    public object parameter;
    public VoidDelegate onSubmit;
    public VoidDelegate onClick;
    public VoidDelegate onDoubleClick;
    public BoolDelegate onHover;
    public BoolDelegate onPress;
    public BoolDelegate onSelect;
    public FloatDelegate onScroll;
    public VoidDelegate onDragStart;
    public VectorDelegate onDrag;
    public VoidDelegate onDragOver;
    public VoidDelegate onDragOut;
    public VoidDelegate onDragEnd;
    public ObjectDelegate onDrop;
    public KeyCodeDelegate onKey;
    public BoolDelegate onTooltip;

    /// <summary>The listener on the object, added when it has none.</summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener l = go.FindOwn<UIEventListener>();
        if (l == null) l = go.AddComponent<UIEventListener>();
        return l;
    }

    void OnSubmit() { if (onSubmit != null) onSubmit(gameObject); }
    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnDoubleClick() { if (onDoubleClick != null) onDoubleClick(gameObject); }
    void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
    void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }
    void OnScroll(float delta) { if (onScroll != null) onScroll(gameObject, delta); }
    void OnDragStart() { if (onDragStart != null) onDragStart(gameObject); }
    void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
    void OnDragOver() { if (onDragOver != null) onDragOver(gameObject); }
    void OnDragOut() { if (onDragOut != null) onDragOut(gameObject); }
    void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }
    void OnDrop(GameObject go) { if (onDrop != null) onDrop(gameObject, go); }
    void OnKey(KeyCode key) { if (onKey != null) onKey(gameObject, key); }
    void OnTooltip(bool show) { if (onTooltip != null) onTooltip(gameObject, show); }
}

/// <summary>NGUI's event camera. Here its statics are how the host touches the UI: Click/Press/Drag send NGUI's
/// messages (OnPress, OnClick, OnDragStart, OnDrag, OnDragEnd) to an object, as a touch on its collider would.</summary>
[NoBlankComponent]
public class UICamera : MonoBehaviour
{
    public enum EventType { World_3D, UI_3D, World_2D, UI_2D }
    public delegate void VoidDelegate(GameObject go);

    public EventType eventType = EventType.UI_3D;
    public LayerMask eventReceiverMask = -1;
    public bool useMouse = true, useTouch = true, useKeyboard = true, useController = true;
    public float dragThreshold = 4f;

    public static GameObject genericEventHandler;
    public static GameObject hoveredObject;
    public static GameObject selectedObject;
    public static GameObject currentTouched;
    public static Vector2 lastTouchPosition;
    public static RaycastHit lastHit;
    public static UICamera current;
    public static bool isDragging;
    public static int currentTouchID = -1;
    public static Camera currentCamera { get { return Camera.main; } }
    public static VoidDelegate onClick;

    /// <summary>Sends an NGUI event to the object (and to genericEventHandler), as NGUI does.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        if (genericEventHandler != null && genericEventHandler != go) genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Whether a touch can reach the object: active, its collider (if any) enabled, its button (if any) enabled.</summary>
    public static bool CanTouch(GameObject go)
    {
        if (go == null || !go.activeInHierarchy) return false;
        Collider c = go.FindOwn<Collider>();
        if (c != null && !c.enabled) return false;
        UIButton b = go.FindOwn<UIButton>();
        if (b != null && !b.isEnabled) return false;
        return true;
    }

    /// <summary>Host side: a tap on the object (press, release, click). Returns false when the touch cannot reach it.</summary>
    public static bool Click(GameObject go)
    {
        // a touch reaches the scripts only after the Start of those enabled since the last frame
        Engine.RunStarts();
        if (!CanTouch(go)) return false;
        currentTouched = go;
        Press(go, true);
        Press(go, false);
        if (!CanTouch(go)) { currentTouched = null; return true; }
        if (selectedObject != go)
        {
            if (selectedObject != null) Notify(selectedObject, "OnSelect", false);
            selectedObject = go;
            Notify(go, "OnSelect", true);
        }
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(go);
        Notify(go, "OnClick", null);
        if (onClick != null) onClick(go);
        currentTouched = null;
        return true;
    }

    /// <summary>Host side: a finger going down on (true) or up from (false) the object.</summary>
    public static bool Press(GameObject go, bool pressed)
    {
        if (!CanTouch(go)) return false;
        Notify(go, "OnPress", pressed);
        return true;
    }

    /// <summary>Host side: a whole drag over the object: press, drag start, one drag step per delta, drag end, release.</summary>
    public static bool Drag(GameObject go, params Vector2[] deltas)
    {
        Engine.RunStarts();
        if (!CanTouch(go)) return false;
        currentTouched = go;
        isDragging = true;
        Notify(go, "OnPress", true);
        Notify(go, "OnDragStart", null);
        foreach (Vector2 d in deltas) Notify(go, "OnDrag", d);
        Notify(go, "OnDragEnd", null);
        isDragging = false;
        Notify(go, "OnPress", false);
        currentTouched = null;
        return true;
    }
}

/// <summary>Button colour states (no drawing: the state and the target's sprite names are kept).</summary>
public class UIButtonColor : UIWidgetContainer
{
    public enum State { Normal, Hover, Pressed, Disabled }
    public GameObject tweenTarget;
    public Color hover = new Color(0.88f, 0.88f, 0.88f);
    public Color pressed = new Color(0.72f, 0.72f, 0.72f);
    public Color disabledColor = Color.grey;
    public float duration = 0.2f;
    protected State mState = State.Normal;
    public State state { get { return mState; } set { SetState(value, false); } }
    public Color defaultColor { get; set; } = Color.white;
    public virtual void SetState(State s, bool instant) { mState = s; }
    public void UpdateColor(bool instant) { }
    public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }
    protected virtual void OnPress(bool isPressed) { if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal, false); }
}

/// <summary>A button: isEnabled gates touches (and its collider); onClick delegates run on a click; the target
/// sprite shows normalSprite/pressedSprite/disabledSprite for the state.</summary>
[NoBlankComponent]
public class UIButton : UIButtonColor
{
    public static UIButton current;
    public bool dragHighlight;
    public string hoverSprite;
    public List<EventDelegate> onClick = new List<EventDelegate>();
    [SerializeField] string mNormalSprite;
    [SerializeField] string mPressedSprite;
    [SerializeField] string mDisabledSprite;
    [SerializeField] bool mEnabled = true;

    public override bool isEnabled
    {
        get
        {
            if (!enabled || !mEnabled) return false;
            Collider c = gameObject.FindOwn<Collider>();
            return c == null || c.enabled;
        }
        set
        {
            mEnabled = value;
            Collider c = gameObject.FindOwn<Collider>();
            if (c != null) c.enabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }
    public string normalSprite { get { return mNormalSprite; } set { mNormalSprite = value; if (mState == State.Normal) ShowSprite(value); } }
    public string pressedSprite { get { return mPressedSprite; } set { mPressedSprite = value; if (mState == State.Pressed) ShowSprite(value); } }
    public string disabledSprite { get { return mDisabledSprite; } set { mDisabledSprite = value; if (mState == State.Disabled) ShowSprite(value); } }

    UISprite TargetSprite
    {
        get
        {
            GameObject t = tweenTarget != null ? tweenTarget : gameObject;
            return t.FindOwn<UISprite>();
        }
    }
    void ShowSprite(string sprite)
    {
        UISprite s = TargetSprite;
        if (s != null && !string.IsNullOrEmpty(sprite)) s.spriteName = sprite;
    }
    public override void SetState(State s, bool instant)
    {
        base.SetState(s, instant);
        switch (s)
        {
            case State.Normal: ShowSprite(mNormalSprite); break;
            case State.Hover: ShowSprite(hoverSprite ?? mNormalSprite); break;
            case State.Pressed: ShowSprite(mPressedSprite); break;
            case State.Disabled: ShowSprite(mDisabledSprite ?? mNormalSprite); break;
        }
    }

    void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = null; }
    }
}

/// <summary>A text field: value is the typed text (the host sets it), onChange runs when it changes.</summary>
public class UIInput : MonoBehaviour
{
    public enum InputType { Standard, AutoCorrect, Password }
    public enum Validation { None, Integer, Float, Alphanumeric, Username, Name }
    public enum KeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
    public delegate char OnValidate(string text, int charIndex, char addedChar);

    public static UIInput current;
    public UILabel label;
    public InputType inputType;
    public KeyboardType keyboardType;
    public Validation validation;
    public int characterLimit;
    public OnValidate onValidate;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] string mValue = "";
    [SerializeField] string mDefaultText = "";

    public string defaultText { get { return mDefaultText; } set { mDefaultText = value ?? ""; } }
    public string value
    {
        get { return mValue; }
        set
        {
            string v = value ?? "";
            if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
            if (v == mValue) return;
            mValue = v;
            if (label != null) label.text = v.Length == 0 ? mDefaultText : (inputType == InputType.Password ? new string('*', v.Length) : v);
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = null; }
        }
    }
    public string text { get { return value; } set { this.value = value; } }
}

/// <summary>A bar whose value is 0..1; a value change sizes its filled foreground sprite and runs onChange.</summary>
public class UIProgressBar : UIWidgetContainer
{
    public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
    public delegate void OnDragFinished();
    public static UIProgressBar current;
    public OnDragFinished onDragFinished;
    public Transform thumb;
    public int numberOfSteps;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] protected UIWidget mFG;
    [SerializeField] protected UIWidget mBG;
    [SerializeField] protected float mValue = 1f;
    [SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;

    public UIWidget foregroundWidget { get { return mFG; } set { mFG = value; } }
    public UIWidget backgroundWidget { get { return mBG; } set { mBG = value; } }
    public FillDirection fillDirection { get { return mFill; } set { mFill = value; } }
    public float value
    {
        get { return numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v) return;
            mValue = v;
            ForceUpdate();
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = null; }
        }
    }
    public float alpha
    {
        get { return mFG != null ? mFG.alpha : (mBG != null ? mBG.alpha : 1f); }
        set { if (mFG != null) mFG.alpha = value; if (mBG != null) mBG.alpha = value; }
    }
    public void ForceUpdate()
    {
        UIBasicSprite s = mFG as UIBasicSprite;
        if (s != null && s.type == UIBasicSprite.Type.Filled) s.fillAmount = value;
    }
}

public class UISlider : UIProgressBar
{
    public float sliderValue { get { return value; } set { this.value = value; } }
}

/// <summary>A scroll view: dragging moves its transform along its movement axis and the panel's clipOffset the other way.</summary>
[NoBlankComponent]
public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
    public enum DragEffect { None, Momentum, MomentumAndSpring }
    public enum ShowCondition { Always, OnlyIfNeeded, WhenDragging }
    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public bool restrictWithinPanel = true;
    public bool disableDragIfFits;
    public bool smoothDragStart = true;
    public bool iOSDragEmulation = true;
    public float scrollWheelFactor = 0.25f;
    public float momentumAmount = 35f;
    public Vector2 customMovement = new Vector2(1f, 0f);
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;
    public OnDragNotification onMomentumMove;
    public OnDragNotification onStoppedMoving;
    public Vector3 currentMomentum = Vector3.zero;

    bool m_pressed, m_dragging;

    public UIPanel panel { get { return UIPanel.Find(transform); } }
    public bool isDragging { get { return m_pressed && m_dragging; } }

    /// <summary>Moves the content by a local offset: the transform moves, the panel's clip window the other way.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel p = panel;
        if (p != null) p.clipOffset = p.clipOffset - new Vector2(relative.x, relative.y);
    }
    public void InvalidateBounds() { }
    public bool RestrictWithinBounds(bool instant) { return false; }
    public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical) { return false; }
    public void DisableSpring() { }
    public void UpdateScrollbars() { }
    public void UpdateScrollbars(bool recalculateBounds) { }
    public void UpdatePosition() { }

    /// <summary>A touch on the content went down or up (UIDragScrollView forwards it).</summary>
    public void Press(bool pressed)
    {
        if (pressed) { m_pressed = true; m_dragging = false; currentMomentum = Vector3.zero; }
        else
        {
            bool was = m_dragging;
            m_pressed = false; m_dragging = false;
            if (was && onDragFinished != null) onDragFinished();
            if (was && onStoppedMoving != null) onStoppedMoving();
        }
    }
    /// <summary>A drag step over the content: moves it along the allowed axis by the delta (in UI units).</summary>
    public void Drag(Vector2 delta)
    {
        if (!m_dragging) { m_dragging = true; if (onDragStarted != null) onDragStarted(); }
        Vector3 offset = Vector3.zero;
        if (movement == Movement.Horizontal) offset.x = delta.x;
        else if (movement == Movement.Vertical) offset.y = delta.y;
        else if (movement == Movement.Unrestricted) offset = delta;
        else offset = new Vector3(delta.x * customMovement.x, delta.y * customMovement.y, 0f);
        MoveRelative(offset);
    }
    public void Scroll(float delta) { Drag(new Vector2(0f, delta * scrollWheelFactor * 100f)); }
}

/// <summary>Forwards touches on a cell to its scroll view, so dragging a cell scrolls the list.</summary>
public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
    UIScrollView Target { get { if (scrollView == null) scrollView = GetComponentInParent<UIScrollView>(); return scrollView; } }
    void OnPress(bool pressed) { if (enabled && Target != null) Target.Press(pressed); }
    void OnDrag(Vector2 delta) { if (enabled && Target != null) Target.Drag(delta); }
    void OnScroll(float delta) { if (enabled && Target != null) Target.Scroll(delta); }
}

/// <summary>Lays its children out in cells of cellWidth x cellHeight: along x (Horizontal) or down y (Vertical),
/// maxPerLine per line, then offsets the block for its pivot. Start, repositionNow, Reposition, AddChild and RemoveChild lay out.</summary>
public class UIGrid : UIWidgetContainer
{
    public enum Arrangement { Horizontal, Vertical, CellSnap }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
    public delegate void OnReposition();

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool animateSmoothly;
    public bool hideInactive;
    public bool keepWithinPanel;
    public OnReposition onReposition;
    public Comparison<Transform> onCustomSort;
    bool m_reposition;

    /// <summary>Setting it makes the grid reposition on its next Update.</summary>
    public bool repositionNow { get { return m_reposition; } set { if (value) { m_reposition = true; enabled = true; } } }
    [Obsolete("Use 'sorting' instead")] public bool sorted { get { return sorting == Sorting.Alphabetic; } set { if (value) sorting = Sorting.Alphabetic; } }

    /// <summary>The children in layout order (sorted by the grid's sorting; inactive ones left out when hideInactive).</summary>
    public List<Transform> GetChildList()
    {
        List<Transform> l = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (t == null) continue;
            if (!hideInactive || t.gameObject.activeSelf) l.Add(t);
        }
        if (sorting != Sorting.None && arrangement != Arrangement.CellSnap) Sort(l);
        return l;
    }
    public Transform GetChild(int index) { List<Transform> l = GetChildList(); return index >= 0 && index < l.Count ? l[index] : null; }
    public void AddChild(Transform t) { AddChild(t, true); }
    /// <summary>Parents the object under the grid and lays the children out (whatever sort says).</summary>
    public void AddChild(Transform t, bool sort)
    {
        if (t == null) return;
        t.parent = transform;
        Lay(GetChildList());
    }
    /// <summary>Takes the child out of the layout and closes the gap (the caller destroys or moves it).</summary>
    public bool RemoveChild(Transform t)
    {
        List<Transform> l = GetChildList();
        if (!l.Remove(t)) return false;
        Lay(l);
        return true;
    }

    protected virtual void Sort(List<Transform> l)
    {
        switch (sorting)
        {
            case Sorting.Alphabetic: l.Sort(SortByName); break;
            case Sorting.Horizontal: l.Sort(SortHorizontal); break;
            case Sorting.Vertical: l.Sort(SortVertical); break;
            case Sorting.Custom: if (onCustomSort != null) l.Sort(onCustomSort); break;
        }
    }
    public static int SortByName(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); }
    public static int SortHorizontal(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }
    public static int SortVertical(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }

    public virtual void Reposition()
    {
        m_reposition = false;
        Lay(GetChildList());
        if (onReposition != null) onReposition();
    }

    void Lay(List<Transform> list)
    {
        int x = 0, y = 0, maxX = 0, maxY = 0;
        foreach (Transform t in list)
        {
            Vector3 p = t.localPosition;
            if (arrangement == Arrangement.CellSnap)
            {
                if (cellWidth > 0) p.x = Mathf.Round(p.x / cellWidth) * cellWidth;
                if (cellHeight > 0) p.y = Mathf.Round(p.y / cellHeight) * cellHeight;
            }
            else if (arrangement == Arrangement.Horizontal) p = new Vector3(cellWidth * x, -cellHeight * y, p.z);
            else p = new Vector3(cellWidth * y, -cellHeight * x, p.z);
            t.localPosition = p;
            maxX = Math.Max(maxX, x); maxY = Math.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
        if (pivot == UIWidget.Pivot.TopLeft || arrangement == Arrangement.CellSnap) return;
        Vector2 po = NGUIMath.GetPivotOffset(pivot);
        float w = arrangement == Arrangement.Horizontal ? maxX * cellWidth : maxY * cellWidth;
        float h = arrangement == Arrangement.Horizontal ? maxY * cellHeight : maxX * cellHeight;
        float fx = Mathf.Lerp(0f, w, po.x), fy = Mathf.Lerp(-h, 0f, po.y);
        foreach (Transform t in list) { Vector3 p = t.localPosition; t.localPosition = new Vector3(p.x - fx, p.y - fy, p.z); }
    }

    /// <summary>A blank grid made for a placeholder on first lookup does not re-lay out what the code already placed.</summary>
    readonly bool m_blank = Engine.MakingBlank;
    void Start() { if (!m_blank) Reposition(); }
    void Update() { if (m_reposition) Reposition(); }
}
