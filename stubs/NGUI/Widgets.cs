// Stand-in for NGUI's drawable side: UIRect, UIWidget, UILabel, UISprite, UITexture, UIAtlas, UISpriteData, UIPanel, UIRoot.
// Nothing is drawn; they hold the state the game sets (text, sprite names, colours, depths, sizes, clipping).
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
    public GameObject cachedGameObject { get { return gameObject; } }
    public Transform cachedTransform { get { return transform; } }
    /// <summary>
    /// Always false in this stub, whatever anchors are set; in NGUI it is true when a side has an
    /// anchor target.
    /// </summary>
    public bool isAnchored { get { return false; } }
    public virtual void Invalidate(bool includeChildren) { }
    /// <summary>
    /// Empty in this stub; NGUI repositions the rect from its anchor targets here.
    /// </summary>
    public void UpdateAnchors() { }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
    public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }
    public delegate void OnDimensionsChanged();

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;
    public OnDimensionsChanged onChange;
    public bool autoResizeBoxCollider;
    public bool hideIfOffScreen;
    public AspectRatioSource keepAspectRatio;
    public float aspectRatio = 1f;

    public Color color { get { return mColor; } set { mColor = value; } }
    public override float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; mColor = c; } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
    public Pivot rawPivot { get { return mPivot; } set { mPivot = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    /// <summary>
    /// Only the widget's own depth in this stub; NGUI adds the panel's depth times 1000, so widgets
    /// on higher panels are hit first.
    /// </summary>
    public int raycastDepth { get { return mDepth; } }
    public int width { get { return mWidth; } set { int w = Math.Max(value, minWidth); if (w != mWidth) { mWidth = w; Changed(); } } }
    public int height { get { return mHeight; } set { int h = Math.Max(value, minHeight); if (h != mHeight) { mHeight = h; Changed(); } } }
    public virtual int minWidth { get { return 2; } }
    public virtual int minHeight { get { return 2; } }
    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }
    void Changed() { if (onChange != null) onChange(); }

    public UIPanel panel { get { return UIPanel.Find(transform); } }

    public virtual Texture mainTexture { get; set; }
    public virtual Material material { get; set; }
    public virtual Shader shader { get; set; }

    public virtual void MakePixelPerfect()
    {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
        Vector3 s = transform.localScale;
        transform.localScale = new Vector3(Mathf.Sign(s.x), Mathf.Sign(s.y), 1f);
    }
    public void MarkAsChanged() { }
    public void ParentHasChanged() { }
    public void ResizeCollider() { }
    public override void Invalidate(bool includeChildren) { }
    /// <summary>
    /// Compares widget depth only; NGUI first orders by the panels' depth and then by depth and
    /// material.
    /// </summary>
    public static int FullCompareFunc(UIWidget a, UIWidget b) { return a.depth.CompareTo(b.depth); }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
    public enum Crispness { Never, OnDesktop, Always }

    static Font s_placeholderFont;
    [SerializeField] string mText = "";
    [SerializeField] Font mTrueTypeFont;

    /// <summary>The label's text, as the game set it (BBCode like [ff0000] kept).</summary>
    public string text { get { return mText; } set { mText = value ?? ""; } }
    /// <summary>The text without NGUI colour/style codes, as it would read on screen.</summary>
    public string processedText { get { return NGUIText.StripSymbols(mText); } }
    public int fontSize { get; set; } = 16;
    public FontStyle fontStyle { get; set; }
    public NGUIText.Alignment alignment { get; set; }
    public Effect effectStyle { get; set; }
    public Color effectColor { get; set; } = Color.black;
    public Vector2 effectDistance { get; set; } = Vector2.one;
    public Overflow overflowMethod { get; set; }
    public int maxLineCount { get; set; }
    public bool multiLine { get { return maxLineCount != 1; } set { maxLineCount = value ? 0 : 1; } }
    public bool supportEncoding { get; set; } = true;
    public bool applyGradient { get; set; }
    public Color gradientTop { get; set; } = Color.white;
    public Color gradientBottom { get; set; } = new Color(0.7f, 0.7f, 0.7f);
    public int spacingX { get; set; }
    public int spacingY { get; set; }
    public Crispness keepCrispWhenShrunk { get; set; }
    /// <summary>Placeholder art: a dynamic font on the built-in "GUI/Text Shader", shared by labels that name none.</summary>
    public Font trueTypeFont
    {
        get
        {
            if (mTrueTypeFont != null) return mTrueTypeFont;
            if (s_placeholderFont == null) s_placeholderFont = new Font("Placeholder");
            return s_placeholderFont;
        }
        set { mTrueTypeFont = value; }
    }
    public UnityEngine.Object ambigiousFont { get { return trueTypeFont; } set { trueTypeFont = value as Font; } }
    public override Material material { get { return trueTypeFont.material; } set { trueTypeFont.material = value; } }
    public override void MakePixelPerfect() { base.MakePixelPerfect(); }
    /// <summary>
    /// These three are empty in this stub, so text is never wrapped, shrunk or measured and the
    /// label keeps the size it was given; NGUI fits the printed text to the overflow method.
    /// </summary>
    public void AssumeNaturalSize() { }
    public void UpdateNGUIText() { }
    public void ProcessText() { }
    public override string ToString() { return name + " (UILabel: " + mText + ")"; }
}

public class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
    public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }
    public enum AdvancedType { Invisible, Sliced, Tiled }
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    [SerializeField] protected float mFillAmount = 1f;
    public Type type { get; set; }
    public FillDirection fillDirection { get; set; } = FillDirection.Radial360;
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
    public bool invert { get; set; }
    public Flip flip { get; set; }
    public AdvancedType centerType { get; set; } = AdvancedType.Sliced;
    /// <summary>
    /// Always false in this stub; NGUI reports true when the sprite has a non-zero border.
    /// </summary>
    public bool hasBorder { get { return false; } }
}

public class UISpriteData
{
    public string name = "Sprite";
    public int x, y;
    public int width, height;
    public int borderLeft, borderRight, borderTop, borderBottom;
    public int paddingLeft, paddingRight, paddingTop, paddingBottom;
    public bool hasBorder { get { return (borderLeft | borderRight | borderTop | borderBottom) != 0; } }
}

/// <summary>An atlas of sprites. With an empty spriteList it is placeholder art that has every sprite asked for
/// (100x100); once sprites are listed (index or code), only those exist.</summary>
public class UIAtlas : MonoBehaviour
{
    public enum Coordinates { Pixels, TexCoords }
    static UIAtlas s_placeholder;
    [SerializeField] Material material;
    [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
    [SerializeField] UIAtlas mReplacement;
    public float pixelSize = 1f;

    public Material spriteMaterial
    {
        get
        {
            if (mReplacement != null) return mReplacement.spriteMaterial;
            // Creates a material on first read when none is set; NGUI's atlas returns null
            // instead.
            if (material == null) material = new Material(Shader.Find("Unlit/Transparent Colored")) { name = name };
            return material;
        }
        set { if (mReplacement != null) mReplacement.spriteMaterial = value; else material = value; }
    }
    public Texture texture { get { return spriteMaterial.mainTexture; } }
    public List<UISpriteData> spriteList { get { return mReplacement != null ? mReplacement.spriteList : mSprites; } set { if (mReplacement != null) mReplacement.spriteList = value; else mSprites = value ?? new List<UISpriteData>(); } }
    public UIAtlas replacement { get { return mReplacement; } set { mReplacement = value == this ? null : value; } }
    /// <summary>
    /// Fixed at false in this stub; NGUI derives it from the material's shader.
    /// </summary>
    public bool premultipliedAlpha { get { return false; } }

    public UISpriteData GetSprite(string name)
    {
        if (mReplacement != null) return mReplacement.GetSprite(name);
        if (string.IsNullOrEmpty(name)) return null;
        foreach (UISpriteData sd in mSprites) if (sd.name == name) return sd;
        if (mSprites.Count == 0) return new UISpriteData { name = name, width = 100, height = 100 };
        return null;
    }
    public void MarkAsChanged() { }

    /// <summary>The atlas sprites use when none was given: one shared placeholder atlas (an asset, not a scene object).</summary>
    internal static UIAtlas Placeholder
    {
        get
        {
            if (s_placeholder == null)
            {
                GameObject go = new GameObject("Placeholder Atlas", true);
                s_placeholder = go.AddComponent<UIAtlas>();
            }
            return s_placeholder;
        }
    }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName = "";

    /// <summary>The sprite's atlas; sprites of placeholder art share one placeholder atlas.</summary>
    public UIAtlas atlas { get { if (mAtlas == null) mAtlas = UIAtlas.Placeholder; return mAtlas; } set { mAtlas = value; } }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }
    public bool isValid { get { return GetAtlasSprite() != null; } }
    public UISpriteData GetAtlasSprite() { return atlas.GetSprite(mSpriteName); }
    public override Material material { get { return atlas.spriteMaterial; } set { } }
    public override Texture mainTexture { get { return atlas.texture; } set { } }
    /// <summary>Sizes the sprite to its atlas data (plus padding) and rounds its position.</summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        UISpriteData sd = GetAtlasSprite();
        if (sd == null || type == Type.Tiled || type == Type.Sliced && sd.hasBorder) return;
        int w = Mathf.RoundToInt(atlas.pixelSize * (sd.width + sd.paddingLeft + sd.paddingRight));
        int h = Mathf.RoundToInt(atlas.pixelSize * (sd.height + sd.paddingTop + sd.paddingBottom));
        if ((w & 1) == 1) ++w;
        if ((h & 1) == 1) ++h;
        width = w;
        height = h;
    }
    public override string ToString() { return name + " (UISprite: " + mSpriteName + ")"; }
}

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;
    [SerializeField] Material mMat;
    [SerializeField] Shader mShader;
    public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    public override Texture mainTexture { get { return mTexture ?? (mMat != null ? mMat.mainTexture : null); } set { mTexture = value; } }
    public override Material material { get { return mMat; } set { mMat = value; } }
    public override Shader shader { get { return mShader ?? (mMat != null ? mMat.shader : Shader.Find("Unlit/Transparent Colored")); } set { mShader = value; } }
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        Texture t = mainTexture;
        if (t != null) { width = t.width; height = t.height; }
    }
}

public class UIDrawCall
{
    public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }
}

public class UIPanel : UIRect
{
    public enum RenderQueue { Automatic, StartAt, Explicit }
    public delegate void OnClippingMoved(UIPanel panel);

    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth;
    [SerializeField] Vector2 mClipOffset = Vector2.zero;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    public Vector2 clipSoftness = new Vector2(4f, 4f);
    public RenderQueue renderQueue = RenderQueue.Automatic;
    public int startingRenderQueue = 3000;
    public int sortingOrder;
    public bool widgetsAreStatic;
    public bool cullWhileDragging = true;
    public bool alwaysOnScreen;
    public OnClippingMoved onClipMove;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }
    /// <summary>How far the clipped view is scrolled; the scroll view moves it opposite to the panel's transform.</summary>
    public Vector2 clipOffset { get { return mClipOffset; } set { if (mClipOffset != value) { mClipOffset = value; if (onClipMove != null) onClipMove(this); } } }
    public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
    public Vector4 clipRange { get { return baseClipRegion; } set { baseClipRegion = value; } }
    /// <summary>
    /// Refresh, RebuildAllDrawCalls, SetDirty and SortWidgets do nothing here, since no draw calls
    /// exist; in NGUI they rebuild or re-sort the panel's geometry.
    /// </summary>
    public void Refresh() { }
    public void RebuildAllDrawCalls() { }
    public void SetDirty() { }
    public void SortWidgets() { }
    public static int CompareFunc(UIPanel a, UIPanel b) { return a.depth.CompareTo(b.depth); }

    /// <summary>The panel that draws the object: the nearest UIPanel on it or above it.</summary>
    public static UIPanel Find(Transform trans) { return Find(trans, false); }
    public static UIPanel Find(Transform trans, bool createIfMissing)
    {
        UIPanel p = trans != null ? trans.GetComponentInParent<UIPanel>() : null;
        if (p != null) return p;
        return createIfMissing && trans != null ? trans.gameObject.AddComponent<UIPanel>() : null;
    }
}

/// <summary>The UI's root (it scales nothing here). manualWidth/manualHeight default to the game's 640x960 design size.</summary>
public class UIRoot : MonoBehaviour
{
    public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles, PixelPerfect = Flexible, FixedSize = Constrained, FixedSizeOnMobiles = ConstrainedOnMobiles }
    public Scaling scalingStyle = Scaling.Constrained;
    public int manualWidth = 640;
    public int manualHeight = 960;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;
    public bool fitWidth;
    public bool fitHeight = true;
    public bool adjustByDPI;
    public bool shrinkPortraitUI;
}

/// <summary>NGUI's text helpers the widgets use.</summary>
public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }
    public enum SymbolStyle { None, Normal, Colored }

    /// <summary>Removes [rrggbb], [-], [b], [i], [u], [s], [sub], [sup], [url=...] codes.</summary>
    public static string StripSymbols(string text)
    {
        if (string.IsNullOrEmpty(text)) return text ?? "";
        System.Text.StringBuilder sb = new System.Text.StringBuilder(text.Length);
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == '[')
            {
                int end = text.IndexOf(']', i);
                if (end > i && IsCode(text.Substring(i + 1, end - i - 1))) { i = end; continue; }
            }
            sb.Append(text[i]);
        }
        return sb.ToString();
    }
    static bool IsCode(string c)
    {
        string l = c.ToLowerInvariant();
        if (l == "-" || l == "b" || l == "/b" || l == "i" || l == "/i" || l == "u" || l == "/u" || l == "s" || l == "/s" || l == "sub" || l == "/sub" || l == "sup" || l == "/sup" || l == "/url" || l == "c" || l == "/c") return true;
        if (l.StartsWith("url=")) return true;
        if (l.Length == 6 || l.Length == 8) { foreach (char ch in l) if (!Uri.IsHexDigit(ch)) return false; return true; }
        return false;
    }
}

public static class NGUIMath
{
    /// <summary>0..1 offsets of a pivot within a rectangle (x from the left, y from the bottom).</summary>
    public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        Vector2 v = Vector2.zero;
        if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
        else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
        if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
        else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
        return v;
    }
}
