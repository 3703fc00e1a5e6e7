// Plain stand-in for Unity's engine: the immediate-mode GUI. Nothing is drawn: each pass records
// the controls drawn (kind, text, image name, tooltip), and the host aims clicks, holds and the
// resting mouse at them. Groups and areas only nest; controls of a group moved off screen are
// neither recorded nor clickable.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text = string.Empty;
        public Texture image;
        public string tooltip = string.Empty;

        public GUIContent() { }
        public GUIContent(string text) : this(text, null, string.Empty) { }
        public GUIContent(Texture image) : this(string.Empty, image, string.Empty) { }
        public GUIContent(Texture image, string tooltip) : this(string.Empty, image, tooltip) { }

        public GUIContent(string text, Texture image, string tooltip)
        {
            this.text = text;
            this.image = image;
            this.tooltip = tooltip;
        }

        public static GUIContent none { get { return new GUIContent(); } }
    }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    public enum ScaleMode
    {
        StretchToFill, ScaleAndCrop, ScaleToFit
    }

    public class GUIStyle
    {
        public string name = string.Empty;
        public TextAnchor alignment;
        public int fontSize;
        public RectOffset padding = new RectOffset();

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            alignment = other.alignment;
            fontSize = other.fontSize;
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
        }

        /// <summary>
        /// Line height and character width come only from the font size (12 when unset), so
        /// CalcHeight and CalcSize give estimates here, unlike Unity, which measures the text with
        /// the style's font.
        /// </summary>
        private float LineHeight { get { return (fontSize > 0 ? fontSize : 12) + 4; } }
        private float CharWidth { get { return (fontSize > 0 ? fontSize : 12) * 0.6f; } }

        /// <summary>Lines of text wrapped to the width, times the line height.</summary>
        public float CalcHeight(GUIContent content, float width)
        {
            int lines = 0;
            foreach (var line in content.text.Split('\n'))
            {
                lines += Math.Max(1, (int)Math.Ceiling(line.Length * CharWidth / Math.Max(1, width - padding.left - padding.right)));
            }
            return lines * LineHeight + padding.top + padding.bottom;
        }

        public Vector2 CalcSize(GUIContent content)
        {
            return new Vector2(content.text.Length * CharWidth + padding.left + padding.right, LineHeight + padding.top + padding.bottom);
        }
    }

    public class GUISkin : Object
    {
        public GUIStyle button = new GUIStyle { name = "button" };
        public GUIStyle label = new GUIStyle { name = "label" };
        public GUIStyle box = new GUIStyle { name = "box" };
        public GUIStyle[] customStyles = new GUIStyle[0];

        /// <summary>The custom style of that name, null when absent.</summary>
        public GUIStyle FindStyle(string styleName)
        {
            // Only customStyles are searched here, so built-in names such as button, label and box
            // give null, unlike Unity, which also finds the skin's built-in styles by name.
            foreach (var style in customStyles)
            {
                if (style.name == styleName)
                {
                    return style;
                }
            }
            return null;
        }
    }

    public class Event
    {
        public static Event current = new Event();

        public int button;
        public Vector2 mousePosition = new Vector2(Screen.width / 2, Screen.height / 2);
    }

    /// <summary>One control of a GUI pass, as the host's screen command lists it.</summary>
    public class GUIControl
    {
        public string Kind;
        public string Text;
        public string Image;
        public string Tooltip;
        public string Style;
        internal bool Clickable;

        public override string ToString()
        {
            return string.Format("{0} \"{1}\" [{2}] ({3}){4}", Kind, Text.Replace("\n", "\\n"), Image, Tooltip.Replace("\n", "\\n"), Style == string.Empty ? string.Empty : " {" + Style + "}");
        }
    }

    public static class GUI
    {
        private static readonly GUISkin _defaultSkin = new GUISkin();
        private static GUISkin _skin;
        private static List<GUIControl> _pass = new List<GUIControl>();
        private static readonly List<Vector2> _offsets = new List<Vector2>();
        private static string _clickTarget;
        private static int _clickButton;
        private static bool _clickDone;
        private static bool _clickWhole;
        private static string _holdTarget;
        private static string _hoverTarget;
        private static bool _hoverFound;

        public static GUISkin skin
        {
            get { return _skin ?? _defaultSkin; }
            set { _skin = value; }
        }

        public static string tooltip { get; set; }
        public static Color contentColor { get; set; }

        /// <summary>The controls that the last frame drew, in order.</summary>
        public static List<GUIControl> LastFrame { get; private set; }

        /// <summary>False when the last click found no control to land on.</summary>
        public static bool LastClickLanded { get; private set; }

        internal static void Reset()
        {
            LastFrame = new List<GUIControl>();
            _clickTarget = _holdTarget = _hoverTarget = null;
            LastClickLanded = true;
        }

        /// <summary>
        /// Aims a click of the next frame at the first clickable control whose text, tooltip or image
        /// name holds the target, or at the control of that number in the last frame's record. When the
        /// last frame drew a clickable control whose whole text, tooltip or image name is the target,
        /// only such a control is clicked.
        /// </summary>
        public static void Click(string target, int button)
        {
            _clickTarget = target;
            _clickButton = button;
        }

        /// <summary>Holds the mouse down on that repeat button from the next frame on; null lets go.</summary>
        public static void Hold(string target)
        {
            _holdTarget = target;
        }

        /// <summary>The mouse rests on that control from the next frame on.</summary>
        public static void Hover(string target)
        {
            _hoverTarget = target;
        }

        internal static void BeginFrame()
        {
            _pass = new List<GUIControl>();
            _clickDone = false;
            _hoverFound = false;
            _clickWhole = _clickTarget != null && LastFrame.Exists(c => c.Clickable && Matches(_clickTarget, c, -1, true));
            Event.current.button = _clickTarget != null ? _clickButton : 0;
        }

        internal static void EndFrame()
        {
            LastFrame = _pass;
            if (_clickTarget != null)
            {
                LastClickLanded = _clickDone;
                _clickTarget = null;
            }
        }

        internal static void BeginScript()
        {
            _skin = null;
            tooltip = string.Empty;
            contentColor = Color.white;
            _offsets.Clear();
        }

        internal static void EndScript()
        {
            if (_offsets.Count != 0)
            {
                _offsets.Clear();
                throw new InvalidOperationException("GUI Error: a group, area or layout group was begun and not ended.");
            }
        }

        private static Vector2 Offset { get { return _offsets.Count == 0 ? Vector2.zero : _offsets[_offsets.Count - 1]; } }

        internal static void Push(float x, float y)
        {
            _offsets.Add(Offset + new Vector2(x, y));
        }

        internal static void Pop()
        {
            if (_offsets.Count == 0)
            {
                throw new InvalidOperationException("GUI Error: an end without its begin.");
            }
            _offsets.RemoveAt(_offsets.Count - 1);
        }

        private static bool Matches(string target, GUIControl control, int number, bool whole = false)
        {
            if (int.TryParse(target, NumberStyles.None, CultureInfo.InvariantCulture, out int wanted))
            {
                return wanted == number;
            }
            if (whole)
            {
                return string.Equals(control.Text, target, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(control.Tooltip, target, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(control.Image, target, StringComparison.OrdinalIgnoreCase);
            }
            return control.Text.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0
                || control.Tooltip.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0
                || control.Image.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>Records a control; true when the mouse clicks or holds it in this pass.</summary>
        internal static bool Record(string kind, string text, Texture image, string controlTooltip, bool clickable, GUIStyle style = null)
        {
            Vector2 offset = Offset;
            if (Math.Abs(offset.x) >= Screen.width || Math.Abs(offset.y) >= Screen.height)
            {
                return false;
            }
            var control = new GUIControl { Kind = kind, Text = text ?? string.Empty, Image = image != null ? image.name ?? string.Empty : string.Empty, Tooltip = controlTooltip ?? string.Empty, Style = style != null ? style.name : string.Empty, Clickable = clickable };
            int number = _pass.Count;
            _pass.Add(control);
            if (_hoverTarget != null && !_hoverFound && Matches(_hoverTarget, control, number))
            {
                _hoverFound = true;
                if (control.Tooltip != string.Empty)
                {
                    tooltip = control.Tooltip;
                }
            }
            if (!clickable)
            {
                return false;
            }
            if (_clickTarget != null && !_clickDone && Matches(_clickTarget, control, number, _clickWhole))
            {
                _clickDone = true;
                return true;
            }
            return _holdTarget != null && kind == "RepeatButton" && Matches(_holdTarget, control, number);
        }

        private static bool Record(string kind, GUIContent content, bool clickable, GUIStyle style = null)
        {
            return Record(kind, content.text, content.image, content.tooltip, clickable, style);
        }

        /// <summary>
        /// The position rectangle is ignored by every GUI control here, so nothing is placed or
        /// hit-tested. A click lands by matching text, tooltip, image name or record number, not by
        /// where the mouse is as in Unity.
        /// </summary>
        public static bool Button(Rect position, string text) { return Record("Button", text, null, null, true); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Record("Button", text, null, null, true, style); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Record("Button", content, true, style); }

        public static void Label(Rect position, string text) { Record("Label", text, null, null, false); }
        /// <summary>
        /// The style argument is dropped here, so the label is recorded with no style, unlike
        /// Unity, which draws the label with that style.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { Record("Label", text, null, null, false); }
        public static void Label(Rect position, Texture image) { Record("Label", null, image, null, false); }
        public static void Label(Rect position, GUIContent content) { Record("Label", content, false); }

        public static void Box(Rect position, string text) { Record("Box", text, null, null, false); }
        public static void Box(Rect position, GUIContent content) { Record("Box", content, false); }

        public static void DrawTexture(Rect position, Texture image) { Record("DrawTexture", null, image, null, false); }
        /// <summary>
        /// The scale mode is ignored here, unlike Unity, which uses it to fit the texture to the
        /// rectangle.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { Record("DrawTexture", null, image, null, false); }

        /// <summary>
        /// Only the offset is kept here. The group does not clip its controls to its rectangle,
        /// unlike Unity, which does.
        /// </summary>
        public static void BeginGroup(Rect position) { Push(position.x, position.y); }
        public static void EndGroup() { Pop(); }
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUILayout
    {
        /// <summary>
        /// Layout options carry no size here, so requested widths and heights have no effect,
        /// unlike Unity, where they size the control.
        /// </summary>
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static GUILayoutOption MinWidth(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxWidth(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption MinHeight(float height) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxHeight(float height) { return new GUILayoutOption(); }

        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Record("Button", text, null, null, true); }
        /// <summary>
        /// The style is ignored here, so this button is recorded with no style, unlike Unity, which
        /// draws the button with it.
        /// </summary>
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Record("Button", text, null, null, true); }
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Record("Button", content.text, content.image, content.tooltip, true, style); }

        /// <summary>True on every pass while the mouse holds it down.</summary>
        public static bool RepeatButton(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Record("RepeatButton", content.text, content.image, content.tooltip, true); }

        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options)
        {
            return GUI.Record("Toggle", content.text, content.image, content.tooltip, true) ? !value : value;
        }

        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return Toggle(value, content, options);
        }

        /// <summary>Each item is a control of its own; a click gives that item's index.</summary>
        public static int SelectionGrid(int selected, GUIContent[] contents, int xCount, GUIStyle style, params GUILayoutOption[] options)
        {
            // xCount and the style are ignored here, unlike Unity, which lays the items out in
            // xCount columns with that style.
            for (int i = 0; i < contents.Length; i++)
            {
                if (GUI.Record("SelectionGrid", contents[i].text, contents[i].image, contents[i].tooltip, true))
                {
                    selected = i;
                }
            }
            return selected;
        }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.Record("Label", text, null, null, false); }
        /// <summary>
        /// These label overloads drop their style here, unlike Unity, which draws the label with
        /// it.
        /// </summary>
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("Label", text, null, null, false); }
        public static void Label(Texture image, params GUILayoutOption[] options) { GUI.Record("Label", null, image, null, false); }
        public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("Label", null, image, null, false); }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.Record("Label", content.text, content.image, content.tooltip, false); }

        public static void BeginArea(Rect screenRect) { GUI.Push(screenRect.x, screenRect.y); }
        public static void BeginArea(Rect screenRect, GUIStyle style) { GUI.Push(screenRect.x, screenRect.y); }
        public static void EndArea() { GUI.Pop(); }
        /// <summary>
        /// Horizontal and vertical groups push a zero offset, which only checks that each begin has
        /// a matching end. Nothing is laid out in a row or column, unlike Unity.
        /// </summary>
        public static void BeginHorizontal(params GUILayoutOption[] options) { GUI.Push(0, 0); }
        public static void EndHorizontal() { GUI.Pop(); }
        public static void BeginVertical(params GUILayoutOption[] options) { GUI.Push(0, 0); }
        public static void EndVertical() { GUI.Pop(); }
        /// <summary>
        /// Flexible and fixed space take up no room here, unlike Unity, where they push later
        /// layout controls along.
        /// </summary>
        public static void FlexibleSpace() { }
        public static void Space(float pixels) { }
    }
}
