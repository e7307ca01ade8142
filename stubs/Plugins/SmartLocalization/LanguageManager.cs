// Plug-in stand-in (replaces SmartLocalization's LanguageManager): the language file Resources/Localization/Language.<culture> (else Resources/Localization/Language), one `key=value` a line, gives the text for a key.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
	public class LanguageManager : MonoBehaviour
	{
		private const string DefaultCulture = "en";
		private const string LanguageFilePath = "Localization/Language";

		private static LanguageManager _instance;

		private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

		public static LanguageManager Instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject go = new GameObject("LanguageManager");
					_instance = go.AddComponent<LanguageManager>();
					_instance.LoadLanguage(DefaultCulture);
				}
				return _instance;
			}
		}

		public static bool HasInstance
		{
			get { return _instance != null; }
		}

		public static void SetDontDestroyOnLoad()
		{
			if (_instance != null)
			{
				DontDestroyOnLoad(_instance.gameObject);
			}
		}

		/// <summary>
		/// The text for the key in the loaded language; null (with an error logged) for a key the
		/// file does not have.
		/// </summary>
		public string GetTextValue(string key)
		{
			string text;
			if (key != null && _texts.TryGetValue(key, out text))
			{
				return text;
			}

			Debug.LogError("LanguageManager: no text for the key \"" + key + "\".");
			return null;
		}

		private void LoadLanguage(string culture)
		{
			_texts.Clear();

			TextAsset file = Resources.Load<TextAsset>(LanguageFilePath + "." + culture);
			if (file == null)
			{
				file = Resources.Load<TextAsset>(LanguageFilePath);
			}
			if (file == null)
			{
				Debug.LogError("LanguageManager: no language file at Resources/" + LanguageFilePath + "." + culture + ".");
				return;
			}

			// A line is key=value; `\n` in a value is a line break; blank lines and lines starting
			// with # are skipped.
			string[] lines = file.text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
			foreach (string line in lines)
			{
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
				{
					continue;
				}

				int separator = line.IndexOf('=');
				if (separator <= 0)
				{
					continue;
				}

				string key = line.Substring(0, separator).Trim();
				_texts[key] = line.Substring(separator + 1).Replace("\\n", "\n");
			}
		}

		private void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}
	}
}
