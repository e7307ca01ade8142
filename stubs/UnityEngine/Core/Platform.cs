// Engine stand-in (replaces UnityEngine.Application, Debug, UnityException, Screen, Input, PlayerPrefs and Gizmos): a headless Android player; input is fed by the host, PlayerPrefs persist in a file in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	// Unity's numeric values.
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		static string s_PersistentDataPath;

		// The game's Android player, the build the scripts are compiled for (UNITY_ANDROID).
		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		// Set by the host; by default a folder under the system's temporary folder.
		public static string persistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null) { s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-player-data"); }
				Directory.CreateDirectory(s_PersistentDataPath);
				return s_PersistentDataPath;
			}
			internal set
			{
				s_PersistentDataPath = value;
				PlayerPrefs.Reload();
			}
		}

		// Its AssetBundles folder stands for PlayerHost.BundlesRoot (see AssetBundle.LoadFromFile).
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		/// <summary>
		/// This is a fixed value here. In Unity it is the bundle identifier set for the build.
		/// </summary>
		public static string identifier { get; } = "net.example.puzzlegame";

		// Not linked to a cloud project.
		public static string cloudProjectId { get; } = string.Empty;

		public static int targetFrameRate { get; set; } = -1;

		// Recorded in PlayerHost.OpenedUrls; nothing is opened.
		public static void OpenURL(string url) { PlayerHost.OpenedUrls.Add(url); }

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler == null)
			{
				return;
			}
			// A failing handler is reported on the console only, so logging never throws nor recurses.
			try
			{
				handler(condition, stackTrace, type);
			}
			catch (Exception e)
			{
				Console.WriteLine("Exception in a log handler: " + e);
			}
		}
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	// Prints to the console and raises Application.logMessageReceived.
	public static class Debug
	{
		public static bool isDebugBuild { get { return PlayerHost.DebugBuild; } }

		static void Write(LogType type, string message, string stackTrace)
		{
			string prefix = type == LogType.Log ? string.Empty : type + ": ";
			if (PlayerHost.LogToConsole) { Console.WriteLine(prefix + message); }
			Application.RaiseLog(message, stackTrace ?? string.Empty, type);
		}

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		/// <summary>
		/// The log handlers get an empty stack trace here. Unity passes the caller's stack trace
		/// unless its stack trace logging is turned off.
		/// </summary>
		public static void Log(object message) { Write(LogType.Log, Text(message), null); }

		public static void LogWarning(object message) { Write(LogType.Warning, Text(message), null); }

		public static void LogError(object message) { Write(LogType.Error, Text(message), null); }

		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
		}

		/// <summary>
		/// The context object is ignored here. In Unity it links the console entry to that object.
		/// </summary>
		public static void LogException(Exception exception, Object context) { LogException(exception); }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		// A phone's portrait screen.
		public static int width { get { return 720; } }

		/// <summary>
		/// Both sizes are fixed here. Unity reports the current resolution of the device's screen,
		/// which follows its orientation.
		/// </summary>
		public static int height { get { return 1280; } }

		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}

	// A desktop has no gyroscope: gravity and acceleration read zero.
	public sealed class Gyroscope
	{
		internal Gyroscope() { }

		public bool enabled { get; set; }

		public Vector3 gravity { get { return Vector3.zero; } }

		public Vector3 userAcceleration { get { return Vector3.zero; } }
	}

	// Fed by the host (PlayerHost.SetMousePosition/PressMouse/PressKey...); "Down" and "Up" last one frame.
	public static class Input
	{
		internal static Vector3 s_MousePosition;
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		static readonly Gyroscope s_Gyro = new Gyroscope();

		internal static void Reset()
		{
			s_MousePosition = Vector3.zero;
			s_Held.Clear();
			s_Down.Clear();
			s_Up.Clear();
		}

		internal static KeyCode MouseKey(int button) { return KeyCode.Mouse0 + button; }

		internal static void Press(KeyCode key)
		{
			if (s_Held.Add(key)) { s_Down.Add(key); }
		}

		internal static void Release(KeyCode key)
		{
			if (s_Held.Remove(key)) { s_Up.Add(key); }
		}

		internal static void EndFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
		}

		public static Vector3 mousePosition { get { return s_MousePosition; } }

		public static bool GetMouseButton(int button) { return s_Held.Contains(MouseKey(button)); }

		public static bool GetMouseButtonDown(int button) { return s_Down.Contains(MouseKey(button)); }

		public static bool GetMouseButtonUp(int button) { return s_Up.Contains(MouseKey(button)); }

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }

		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }

		public static Gyroscope gyro { get { return s_Gyro; } }
	}

	// Kept in memory; Save, and the player's quitting (PlayerHost.Quit), write them to PlayerPrefs.txt in
	// Application.persistentDataPath, which is read again when the host resets.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
		static bool s_Loaded;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		internal static void Reload()
		{
			s_Values.Clear();
			s_Loaded = true;
			string path = FilePath;
			if (!File.Exists(path)) { return; }
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) { continue; }
				string key = Uri.UnescapeDataString(parts[1]);
				string value = Uri.UnescapeDataString(parts[2]);
				switch (parts[0])
				{
					case "i": s_Values[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
					case "f": s_Values[key] = float.Parse(value, CultureInfo.InvariantCulture); break;
					default: s_Values[key] = value; break;
				}
			}
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (!s_Loaded) { Reload(); }
				return s_Values;
			}
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in Values)
			{
				string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string value = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				sb.Append(kind).Append('\t').Append(Uri.EscapeDataString(pair.Key)).Append('\t').Append(Uri.EscapeDataString(value)).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString());
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key) { Values.Remove(key); }

		public static void SetInt(string key, int value) { Values[key] = value; }

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}
	}

	// Nothing is drawn.
	public static class Gizmos
	{
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}
}
