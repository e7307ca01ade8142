// Engine stand-in (replaces UnityEngine's immediate-mode GUI: GUI, GUILayout, GUIStyle): OnGUI runs once a frame; nothing is drawn, but the
// buttons drawn are recorded by label, and a button the host presses (PlayerHost.PressGuiButton) reports the press the next time it is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}

	public sealed class GUIStyle
	{
		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			fontSize = other.fontSize;
			alignment = other.alignment;
			normal.textColor = other.normal.textColor;
		}

		public int fontSize { get; set; }

		public TextAnchor alignment { get; set; }

		public GUIStyleState normal { get; } = new GUIStyleState();
	}

	public sealed class GUISkin
	{
		public GUIStyle button { get; } = new GUIStyle();
	}

	public sealed class GUILayoutOption
	{
	}

	public static class GUI
	{
		// The labels of the buttons drawn in the last OnGUI pass, and those drawn so far in this one.
		internal static List<string> s_Drawn = new List<string>();
		static List<string> s_Drawing = new List<string>();
		// The label of the button the host pressed, reported by the next Button drawn with it.
		internal static string s_Pressed;

		internal static void BeginFrame() { s_Drawing = new List<string>(); }

		internal static void EndFrame() { s_Drawn = s_Drawing; }

		internal static void Reset()
		{
			s_Drawn = new List<string>();
			s_Drawing = new List<string>();
			s_Pressed = null;
		}

		internal static bool DrawButton(string text)
		{
			s_Drawing.Add(text);
			if (s_Pressed == null || s_Pressed != text) { return false; }
			s_Pressed = null;
			return true;
		}

		public static Color contentColor { get; set; } = Color.white;

		public static GUISkin skin { get; } = new GUISkin();

		public static void Label(Rect position, string text, GUIStyle style) { }

		public static bool Button(Rect position, string text, GUIStyle style) { return DrawButton(text); }
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { }

		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.DrawButton(text); }

		public static void BeginHorizontal(params GUILayoutOption[] options) { }

		public static void EndHorizontal() { }
	}
}
