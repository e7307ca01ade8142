// Engine stand-in (replaces UnityEngine's immediate-mode GUI: GUI, GUILayout, GUIStyle): OnGUI is never called as nothing is drawn, so no button is ever pressed.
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
		public static Color contentColor { get; set; } = Color.white;

		public static GUISkin skin { get; } = new GUISkin();

		public static void Label(Rect position, string text, GUIStyle style) { }

		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { }

		public static bool Button(string text, params GUILayoutOption[] options) { return false; }

		public static void BeginHorizontal(params GUILayoutOption[] options) { }

		public static void EndHorizontal() { }
	}
}
