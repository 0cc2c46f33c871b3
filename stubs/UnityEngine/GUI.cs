// Stand-in for Unity 4's immediate-mode GUI (GUI, GUIStyle, GUIContent), GUIText, TextAnchor and Gizmos.
// Nothing is drawn; GUI.Label keeps what it was last given so a host can read it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAlignment { Left, Center, Right }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            alignment = other.alignment; fontSize = other.fontSize; fontStyle = other.fontStyle; wordWrap = other.wordWrap; font = other.font;
            normal.textColor = other.normal.textColor;
        }
        public string name { get; set; } = "";
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
        public Font font { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public static GUIStyle none { get { return new GUIStyle(); } }
    }

    public class GUIContent
    {
        public GUIContent() { text = ""; }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public string text { get; set; }
        public string tooltip { get; set; }
        public Texture image { get; set; }
        public static GUIContent none { get { return new GUIContent(); } }
    }

    public class GUISkin : Object
    {
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle box { get; set; } = new GUIStyle();
        public Font font { get; set; }
    }

    public static class GUI
    {
        static readonly Dictionary<Rect, string> s_labels = new Dictionary<Rect, string>();
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }
        public static GUISkin skin { get; set; } = new GUISkin();
        /// <summary>Text last given to GUI.Label at each rectangle (not a Unity member: lets a host read the overlay).</summary>
        public static IDictionary<Rect, string> Labels { get { return s_labels; } }
        public static void Label(Rect position, string text) { s_labels[position] = text; }
        public static void Label(Rect position, string text, GUIStyle style) { s_labels[position] = text; }
        public static void Label(Rect position, GUIContent content) { s_labels[position] = content == null ? "" : content.text; }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { Label(position, content); }
        public static void Label(Rect position, Texture image) { }
        public static void Box(Rect position, string text) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static bool Button(Rect position, string text) { return false; }
        public static bool Button(Rect position, string text, GUIStyle style) { return false; }
        public static string TextField(Rect position, string text) { return text; }
    }

    public sealed class GUIText : Behaviour
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public Material material { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Vector2 pixelOffset { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class GUITexture : Behaviour
    {
        public Texture texture { get; set; }
        public Color color { get; set; } = Color.white;
        public Rect pixelInset { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }
}
