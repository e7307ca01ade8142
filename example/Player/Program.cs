// Player host: starts the game as the Unity player would, headless: the scenes, the data folder, the server setting, then frames and the user's input.
using System;
using System.Collections.Generic;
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
		const string Usage = "Usage: Player [--seconds S | --frames N] [--data FOLDER] [--input FILE] [--development-build]\n"
			+ "  --seconds S    game time to run (default 60, or 0 after --input)\n"
			+ "  --frames N     frames to run instead (a frame is 1/30 s of game time)\n"
			+ "  --data FOLDER  Application.persistentDataPath (default <temp>/Player/PersistentData)\n"
			+ "  --input FILE   the user's input, one command a line ('-' reads standard input):\n"
			+ "                 wait S | tap PATH | drag FROM TO | key NAME | type TEXT | dump\n"
			+ "                 (PATH: names joined by '/', NAME:N the N-th; FROM/TO: a PATH or X,Y in pixels;\n"
			+ "                 a name with spaces in double quotes)";

		/// <summary>
		/// Returns 0 after a run, or 2 for an unknown option, an option missing or failing to parse
		/// its value, or a missing input file; the order matters, since the scenes are registered
		/// before the title scene loads by name, and the input's commands run before the remaining
		/// frames.
		/// </summary>
		public static int Main(string[] args)
		{
			// Here -1 means the option was not given, so the frame count is worked out below.
			float seconds = -1f;
			int frames = -1;
			string input = null;
			string dataPath = Path.Combine(Path.GetTempPath(), "Player", "PersistentData");
			for (int i = 0; i < args.Length; i++)
			{
				// An option that takes a value reads it from the next argument and skips it with
				// i++; at the end of the arguments value is null and the option fails.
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
					case "--input":
						if (value == null) { return Fail(); }
						input = value;
						i++;
						break;
					case "--development-build":
						PlayerHost.DebugBuild = true;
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
			// A given --frames wins over --seconds; a negative --frames counts as not given.
			if (frames < 0)
			{
				// Without --seconds, 60 s is run, or 0 s when input is given, so the run ends with
				// the input; with the usage's 1/30 s step, --seconds 0.05 gives the ceiling of
				// 1.5, so 2 frames.
				frames = (int)Math.Ceiling((seconds >= 0f ? seconds : input == null ? 60f : 0f) / PlayerHost.FrameStep);
			}
			TextReader inputReader = null;
			if (input != null)
			{
				// "-" names standard input and is not checked as a file.
				if (input != "-" && !File.Exists(input))
				{
					Console.Error.WriteLine("No input file " + input);
					return 2;
				}
				inputReader = input == "-" ? Console.In : File.OpenText(input);
			}

			// The game's data, as the player ships it: src/Resources and src/Bundles.
			foreach (AssemblyMetadataAttribute metadata in typeof(Program).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>())
			{
				// With no such attribute, or a folder that does not exist, both roots are left as
				// PlayerHost has them.
				if (metadata.Key == "SrcDirectory" && Directory.Exists(metadata.Value))
				{
					PlayerHost.ResourcesRoot = Path.Combine(metadata.Value, "Resources");
					PlayerHost.BundlesRoot = Path.Combine(metadata.Value, "Bundles");
				}
			}
			// The folder is made first, so the stored absolute path always exists.
			Directory.CreateDirectory(dataPath);
			PlayerHost.PersistentDataPath = Path.GetFullPath(dataPath);
			HttpMessageManager.ServerBaseUrl = HttpMessageManager.LocalServerBaseUrl;
			Scenes.Register();

			SceneManager.LoadScene(Scenes.TitleScene);
			int total = 0;
			if (inputReader != null)
			{
				using (inputReader)
				{
					string line;
					while ((line = inputReader.ReadLine()) != null)
					{
						// Each command's frames add to total, so the final dump reports every
						// frame run.
						total += Run(line);
					}
				}
			}
			PlayerHost.RunFrames(frames);
			total += frames;

			Dump("scene after " + total + " frames");
			if (PlayerHost.Exceptions.Count > 0)
			{
				Console.WriteLine("---- " + PlayerHost.Exceptions.Count + " exception(s) in scripts, the first: ----");
				Console.WriteLine(PlayerHost.Exceptions[0]);
			}
			PlayerHost.Quit();
			return 0;
		}

		// One command of the input; returns the frames it ran.
		static int Run(string line)
		{
			List<string> words = Words(line);
			// Blank lines and lines starting with # are skipped without being echoed.
			if (words.Count == 0 || words[0].StartsWith("#", StringComparison.Ordinal))
			{
				return 0;
			}
			Console.WriteLine("> " + line.Trim());
			int before = Time.frameCount;
			float seconds;
			bool done;
			// The key joins the command and its word count, so a wrong number of arguments falls
			// to the default; "tap a b" gives "tap/3".
			switch (words[0] + "/" + words.Count)
			{
				case "wait/2":
					// A negative or unparsable time runs no frames and leaves done false.
					done = float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0f;
					if (done)
					{
						PlayerHost.RunFrames((int)Math.Ceiling(seconds / PlayerHost.FrameStep));
					}
					break;
				case "tap/2":
					done = PlayerHost.Tap(words[1]);
					break;
				case "drag/3":
					done = PlayerHost.Drag(words[1], words[2]);
					break;
				case "key/2":
					done = PlayerHost.Key(words[1]);
					break;
				case "type/2":
					done = PlayerHost.Type(words[1]);
					break;
				case "dump/1":
					Dump("scene");
					return 0;
				default:
					Console.WriteLine("  not a command: wait S | tap PATH | drag FROM TO | key NAME | type TEXT | dump");
					return 0;
			}
			// An object that is there but that a touch can't reach (a CanvasGroup lets touches through).
			GameObject untouchable = done || words[0] == "wait" || words[0] == "key" || words[0] == "type" ? null
				: words.GetRange(1, words.Count - 1).ConvertAll(PlayerHost.FindObject).Find(go => go != null && !PlayerHost.Touchable(go));
			if (untouchable != null)
			{
				Console.WriteLine("  can't be touched: " + untouchable.name);
			}
			else if (!done)
			{
				Console.WriteLine(words[0] == "key" ? "  no key " + words[1] : words[0] == "type" ? "  no input field selected" : words[0] == "wait" ? "  not a time: " + words[1] : "  not there: " + string.Join(" ", words.GetRange(1, words.Count - 1)));
			}
			// The frames the command ran are measured by the frame counter, so a tap or drag that
			// advances frames is counted too.
			return Time.frameCount - before;
		}

		// The words of a line; a word in double quotes may hold spaces.
		static List<string> Words(string line)
		{
			List<string> words = new List<string>();
			int i = 0;
			while (i < line.Length)
			{
				if (char.IsWhiteSpace(line[i]))
				{
					i++;
					continue;
				}
				int end;
				if (line[i] == '"')
				{
					// An unclosed quote takes the rest of the line as one word.
					end = line.IndexOf('"', i + 1);
					end = end < 0 ? line.Length : end;
					words.Add(line.Substring(i + 1, end - i - 1));
					// The closing quote is skipped, so text right after it starts a new word: "a"b
					// gives a and b; "" gives an empty word.
					i = end + 1;
					continue;
				}
				end = i;
				while (end < line.Length && !char.IsWhiteSpace(line[end]))
				{
					end++;
				}
				words.Add(line.Substring(i, end - i));
				i = end;
			}
			return words;
		}

		static void Dump(string title)
		{
			Console.WriteLine();
			// Game time is shown with at most two decimals, independent of the machine's culture.
			Console.WriteLine("---- " + title + " (" + Time.time.ToString("0.##", CultureInfo.InvariantCulture) + " s) ----");
			Console.Write(PlayerHost.DumpActiveScene());
		}

		static int Fail()
		{
			// The usage goes to standard error, and 2 becomes the exit code.
			Console.Error.WriteLine(Usage);
			return 2;
		}
	}
}
