// Player host: starts the game as the Unity player would, headless: the scenes, the data folder, the server setting, then frames.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Assets.Scripts.Client.Common;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	public static class Program
	{
		const string Usage = "Usage: Player [--seconds S | --frames N] [--data FOLDER]\n"
			+ "  --seconds S    game time to run (default 60)\n"
			+ "  --frames N     frames to run instead (a frame is 1/30 s of game time)\n"
			+ "  --data FOLDER  Application.persistentDataPath (default <temp>/Player/PersistentData)";

		public static int Main(string[] args)
		{
			float seconds = 60f;
			int frames = -1;
			string dataPath = Path.Combine(Path.GetTempPath(), "Player", "PersistentData");
			for (int i = 0; i < args.Length; i++)
			{
				string value = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i])
				{
					case "--seconds":
						if (value == null || !float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) { return Fail(); }
						i++;
						break;
					case "--frames":
						if (value == null || !int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out frames)) { return Fail(); }
						i++;
						break;
					case "--data":
						if (value == null) { return Fail(); }
						dataPath = value;
						i++;
						break;
					default:
						return Fail();
				}
			}
			if (frames < 0)
			{
				frames = (int)Math.Ceiling(seconds / PlayerHost.FrameStep);
			}

			// The game's data, as the player ships it: src/Resources and src/Bundles.
			foreach (AssemblyMetadataAttribute a in typeof(Program).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>())
			{
				if (a.Key == "SrcDirectory" && Directory.Exists(a.Value))
				{
					PlayerHost.ResourcesRoot = Path.Combine(a.Value, "Resources");
					PlayerHost.BundlesRoot = Path.Combine(a.Value, "Bundles");
				}
			}
			Directory.CreateDirectory(dataPath);
			PlayerHost.PersistentDataPath = Path.GetFullPath(dataPath);
			HttpMessageManager.ServerBaseUrl = HttpMessageManager.LocalServerBaseUrl;
			Scenes.Register();

			SceneManager.LoadScene(Scenes.TitleScene);
			PlayerHost.RunFrames(frames);

			Console.WriteLine();
			Console.WriteLine("---- scene after " + frames + " frames (" + Time.time.ToString("0.##", CultureInfo.InvariantCulture) + " s) ----");
			Console.Write(PlayerHost.DumpActiveScene());
			if (PlayerHost.Exceptions.Count > 0)
			{
				Console.WriteLine("---- " + PlayerHost.Exceptions.Count + " exception(s) in scripts, the first: ----");
				Console.WriteLine(PlayerHost.Exceptions[0]);
			}
			return 0;
		}

		static int Fail()
		{
			Console.Error.WriteLine(Usage);
			return 2;
		}
	}
}
