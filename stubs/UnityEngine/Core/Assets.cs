// Engine stand-in (replaces UnityEngine.Resources, AssetBundle, TextAsset and the asset requests): assets read from PlayerHost.ResourcesRoot and BundlesRoot/<bundle>; art and missing prefabs are blank placeholders; a prefab shipped as a view file is built from it (ViewFiles).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		public TextAsset() : this(string.Empty) { }

		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty); }

		internal TextAsset(byte[] bytes, string name)
		{
			m_Bytes = bytes;
			this.name = name;
		}

		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(m_Bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public override string ToString() { return text; }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;

		public Object asset { get { return m_Asset; } }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal Object[] m_Assets = new Object[0];

		public Object asset { get { return m_Assets.Length > 0 ? m_Assets[0] : null; } }

		public Object[] allAssets { get { return m_Assets; } }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_Bundle;

		public AssetBundle assetBundle { get { return m_Bundle; } }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		/// <summary>
		/// A path with no file gives null in Unity. In this stub it gives a blank placeholder of
		/// the asked type instead: a blank prefab for Object, GameObject or a component type, a
		/// blank instance for other art types, and null only for TextAsset, abstract types and an
		/// empty path.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			return Assets.Load(path, PlayerHost.ResourcesRoot, path, systemTypeInstance);
		}

		// Ready at the next frame.
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return LoadAsync(path, typeof(T));
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest request = new ResourceRequest { m_Asset = Load(path, type) };
			request.CompleteNextFrame();
			return request;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return LoadAll(path, typeof(T)).Cast<T>().ToArray();
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			return Assets.LoadAll(string.Empty, PlayerHost.ResourcesRoot, path, systemTypeInstance);
		}

		/// <summary>
		/// Unlike Unity, which frees the assets nothing references any more, this stub unloads
		/// nothing and frees no memory. The returned operation only completes at the next frame.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.CompleteNextFrame();
			return op;
		}
	}

	public sealed class AssetBundle : Object
	{
		static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
		string m_Folder;
		bool m_Unloaded;

		AssetBundle() { }

		internal static void ClearLoaded() { s_Loaded.Clear(); }

		// A bundle is named by its whole path under the player's bundle folder (Application.streamingAssetsPath/
		// AssetBundles, which stands for BundlesRoot), e.g. "levels/gameplay", and is the folder BundlesRoot/<name>
		// (any case); a path elsewhere names it by its file name. A bundle without a folder holds only placeholders.
		public static AssetBundle LoadFromFile(string path)
		{
			string full = Path.GetFullPath(path.TrimEnd('/', '\\'));
			string home = Path.GetFullPath(Path.Combine(Application.streamingAssetsPath, "AssetBundles")) + Path.DirectorySeparatorChar;
			string bundleName = (full.StartsWith(home, StringComparison.OrdinalIgnoreCase) ? full.Substring(home.Length) : Path.GetFileName(full))
				.Replace('\\', '/').ToLowerInvariant();
			if (s_Loaded.Exists(b => b.name == bundleName))
			{
				Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
				return null;
			}
			AssetBundle bundle = new AssetBundle();
			bundle.name = bundleName;
			string folder = PlayerHost.BundlesRoot;
			foreach (string part in bundleName.Split('/'))
			{
				folder = folder == null ? null : Assets.FindEntry(folder, part, true);
			}
			bundle.m_Folder = folder ?? Path.Combine(PlayerHost.BundlesRoot, bundleName);
			s_Loaded.Add(bundle);
			return bundle;
		}

		/// <summary>
		/// The crc is ignored here. Unity compares it with the bundle's checksum and fails the load
		/// when the two differ.
		/// </summary>
		public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path); }

		public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() { return s_Loaded.ToArray(); }

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest { m_Bundle = LoadFromFile(path) };
			request.CompleteNextFrame();
			return request;
		}

		/// <summary>
		/// The crc is ignored here as well. Unity checks it against the bundle's checksum before
		/// the load completes.
		/// </summary>
		public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc) { return LoadFromFileAsync(path); }

		string Key(string assetName)
		{
			string n = assetName.Replace('\\', '/');
			string prefix = "assets/" + name + "/";
			if (n.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) { n = n.Substring(prefix.Length); }
			if (n.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase)) { n = n.Substring(0, n.Length - ".prefab".Length); }
			return name + "/" + n;
		}

		string Relative(string assetName) { return Key(assetName).Substring(name.Length + 1); }

		public bool Contains(string name) { return Assets.FindFile(m_Folder, Relative(name)) != null; }

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

		public T LoadAsset<T>(string name) where T : Object
		{
			return (T)LoadAsset(name, typeof(T));
		}

		public Object LoadAsset(string name, Type type)
		{
			if (m_Unloaded) { return null; }
			string rel = Relative(name);
			if (Assets.FindFile(m_Folder, rel) == null)
			{
				string byFileName = FindByFileName(rel);
				if (byFileName != null) { rel = byFileName; }
			}
			return Assets.Load(this.name + "/" + rel, m_Folder, rel, type);
		}

		// An asset named by its file name alone, anywhere in the bundle.
		string FindByFileName(string assetName)
		{
			if (!Directory.Exists(m_Folder)) { return null; }
			string wanted = assetName.ToLowerInvariant();
			foreach (string file in Directory.GetFiles(m_Folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
			{
				string fileName = Path.GetFileName(file).ToLowerInvariant();
				if (fileName == wanted || Path.GetFileNameWithoutExtension(fileName) == wanted)
				{
					return file.Substring(m_Folder.Length + 1).Replace('\\', '/');
				}
			}
			return null;
		}

		// The sprites of a sheet and the like; see Assets.SubAssets.
		public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
		{
			return m_Unloaded ? new T[0] : Assets.SubAssets<T>(this.name + "/" + Relative(name), m_Folder, Relative(name));
		}

		public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }

		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
		{
			return LoadAssetAsync(name, typeof(T));
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			Object asset = LoadAsset(name, type);
			return Request(asset == null ? new Object[0] : new[] { asset });
		}

		static AssetBundleRequest Request(Object[] assets)
		{
			AssetBundleRequest request = new AssetBundleRequest { m_Assets = assets };
			request.CompleteNextFrame();
			return request;
		}

		public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }

		public T[] LoadAllAssets<T>() where T : Object
		{
			return LoadAllAssets(typeof(T)).Cast<T>().ToArray();
		}

		public Object[] LoadAllAssets(Type type) { return m_Unloaded ? new Object[0] : Assets.LoadAll(name + "/", m_Folder, string.Empty, type); }

		public AssetBundleRequest LoadAllAssetsAsync() { return Request(LoadAllAssets()); }

		public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object
		{
			return Request(LoadAllAssets(typeof(T)));
		}

		public AssetBundleRequest LoadAllAssetsAsync(Type type) { return Request(LoadAllAssets(type)); }

		// "assets/<bundle>/<path in the bundle>", lower case, as the engine names them.
		public string[] GetAllAssetNames()
		{
			List<string> names = new List<string>();
			if (Directory.Exists(m_Folder))
			{
				foreach (string file in Directory.GetFiles(m_Folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
				{
					string rel = file.Substring(m_Folder.Length + 1).Replace('\\', '/');
					// A view stands in for a prefab file.
					if (ViewFiles.IsView(rel)) { rel = rel.Substring(0, rel.Length - ViewFiles.Extension.Length) + ".prefab"; }
					names.Add(("assets/" + name + "/" + rel).ToLowerInvariant());
				}
			}
			foreach (string key in PlayerHost.PrefabBuilders.Keys)
			{
				if (key.StartsWith(name + "/", StringComparison.OrdinalIgnoreCase)) { names.Add(("assets/" + key + ".prefab").ToLowerInvariant()); }
			}
			return names.ToArray();
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			m_Unloaded = true;
			s_Loaded.Remove(this);
			// Passing true only drops this bundle's entries from the asset cache, so later loads
			// build new instances. Objects already handed out stay alive, unlike Unity, where true
			// destroys every object loaded from the bundle.
			if (unloadAllLoadedObjects) { Assets.Forget(name + "/"); }
		}
	}

	// Nothing is downloaded, so there is no download cache to clean.
	public static class Caching
	{
		public static bool CleanCache() { return true; }
	}

	public class AssetBundleManifest : Object
	{
		// Every bundle folder under PlayerHost.BundlesRoot, lower case.
		public string[] GetAllAssetBundles()
		{
			if (!Directory.Exists(PlayerHost.BundlesRoot)) { return new string[0]; }
			return Directory.GetDirectories(PlayerHost.BundlesRoot).Select(d => Path.GetFileName(d).ToLowerInvariant()).OrderBy(n => n, StringComparer.Ordinal).ToArray();
		}

		// Bundle folders carry no dependency data.
		public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
	}

	// Finds asset files, makes TextAssets and placeholders, and keeps one instance per asset.
	internal static class Assets
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly string[] s_TextExtensions = { ".txt", ".bytes", ".json", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt", ".md" };
		static readonly string[] s_AudioExtensions = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };
		static readonly string[] s_ImageExtensions = { ".png", ".jpg", ".jpeg", ".psd", ".tga", ".gif", ".bmp" };

		internal static void Clear()
		{
			s_Cache.Clear();
			AssetBundle.ClearLoaded();
		}

		internal static void Forget(string keyPrefix)
		{
			foreach (string key in s_Cache.Keys.ToArray())
			{
				if (key.StartsWith(keyPrefix, StringComparison.OrdinalIgnoreCase)) { s_Cache.Remove(key); }
			}
		}

		// A directory entry by name, any case.
		internal static string FindEntry(string folder, string name, bool directory)
		{
			if (!Directory.Exists(folder)) { return null; }
			IEnumerable<string> entries = directory ? Directory.GetDirectories(folder) : Directory.GetFiles(folder);
			foreach (string e in entries.OrderBy(x => x, StringComparer.Ordinal))
			{
				if (string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase)) { return e; }
			}
			return null;
		}

		// The file for "a/b/name", any case, with any extension (or the exact one given).
		internal static string FindFile(string root, string path)
		{
			string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
			string folder = root;
			for (int i = 0; i < parts.Length - 1 && folder != null; i++)
			{
				folder = FindEntry(folder, parts[i], true);
			}
			if (folder == null || !Directory.Exists(folder)) { return null; }
			string last = parts[parts.Length - 1];
			string exact = FindEntry(folder, last, false);
			if (exact != null) { return exact; }
			foreach (string f in Directory.GetFiles(folder).OrderBy(x => x, StringComparer.Ordinal))
			{
				if (string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase)) { return f; }
			}
			return null;
		}

		static bool HasExtension(string file, string[] extensions) { return extensions.Contains(Path.GetExtension(file).ToLowerInvariant()); }

		internal static Object Load(string key, string root, string path, Type type)
		{
			if (string.IsNullOrEmpty(path)) { return null; }
			type = type ?? typeof(Object);
			string file = FindFile(root, path);
			string assetName = Path.GetFileNameWithoutExtension(path.Replace('\\', '/'));
			string view = ViewFiles.IsView(file) ? file : null;
			bool isText = file != null && view == null && (type == typeof(TextAsset) || (type == typeof(Object) && !HasExtension(file, s_ImageExtensions) && !HasExtension(file, s_AudioExtensions)));
			if (type == typeof(TextAsset) && !isText) { return null; }
			bool isPrefab = !isText && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || (type == typeof(Object) && (file == null || view != null)));
			string cacheKey = key + "|" + root + "|" + (isText ? "text" : isPrefab ? "prefab" : type.FullName);
			Object cached;
			if (s_Cache.TryGetValue(cacheKey, out cached) && !cached.m_Destroyed) { return Pick(cached, type); }
			Object asset;
			if (isText) { asset = new TextAsset(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file)); }
			else if (isPrefab) { asset = Prefab(key, assetName, view, root, key.EndsWith(path, StringComparison.OrdinalIgnoreCase) ? key.Substring(0, key.Length - path.Length) : string.Empty); }
			else if (type == typeof(Object))
			{
				asset = Placeholder(HasExtension(file, s_AudioExtensions) ? typeof(AudioClip) : typeof(Texture2D), assetName);
			}
			else
			{
				asset = Placeholder(type, assetName);
			}
			if (asset != null) { s_Cache[cacheKey] = asset; }
			return Pick(asset, type);
		}

		// A prefab asked for as a component type gives that component, added as a placeholder if the prefab lacks it.
		static Object Pick(Object asset, Type type)
		{
			GameObject go = asset as GameObject;
			if (go == null || !typeof(Component).IsAssignableFrom(type)) { return asset; }
			Component c = go.GetComponent(type);
			if (c == null && !type.IsAbstract)
			{
				Engine.AssetMode++;
				try
				{
					c = AddPlaceholderComponent(go, type, 0);
				}
				finally
				{
					Engine.AssetMode--;
				}
			}
			return c;
		}

		internal static Object[] LoadAll(string keyPrefix, string root, string path, Type type)
		{
			type = type ?? typeof(Object);
			string folder = root;
			foreach (string part in path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				folder = folder == null ? null : FindEntry(folder, part, true);
			}
			List<Object> result = new List<Object>();
			if (folder == null || !Directory.Exists(folder))
			{
				return path.Length > 0 ? SubAssets(keyPrefix + path, root, path, type) : result.ToArray();
			}
			bool prefabs = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
			{
				bool fits = type == typeof(Object)
					|| (type == typeof(TextAsset) && HasExtension(file, s_TextExtensions))
					|| (type == typeof(AudioClip) && HasExtension(file, s_AudioExtensions))
					|| ((typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite)) && HasExtension(file, s_ImageExtensions))
					|| (prefabs && (Path.GetExtension(file).ToLowerInvariant() == ".prefab" || ViewFiles.IsView(file)));
				if (fits)
				{
					string rel = file.Substring(root.TrimEnd('/', '\\').Length + 1).Replace('\\', '/');
					rel = Path.Combine(Path.GetDirectoryName(rel), Path.GetFileNameWithoutExtension(rel)).Replace('\\', '/');
					Object asset = Load(keyPrefix + rel, root, rel, type);
					if (asset != null) { result.Add(asset); }
				}
			}
			return result.ToArray();
		}

		// The sub-assets of one asset (the sprites of a sheet): placeholders named by the lines of the asset's
		// text file (e.g. "Textures/Resource.txt", one name per line), or one named after the asset.
		internal static T[] SubAssets<T>(string key, string root, string path) where T : Object
		{
			return SubAssets(key, root, path, typeof(T)).Cast<T>().ToArray();
		}

		internal static Object[] SubAssets(string key, string root, string path, Type type)
		{
			type = type ?? typeof(Object);
			if (type == typeof(Object) || type == typeof(TextAsset) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				Object asset = Load(key, root, path, type);
				return asset == null ? new Object[0] : new[] { asset };
			}
			string file = FindFile(root, path);
			IEnumerable<string> names = file == null
				? new[] { Path.GetFileNameWithoutExtension(path) }
				: File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0);
			List<Object> result = new List<Object>();
			foreach (string name in names)
			{
				string cacheKey = key + "#" + name + "|" + root + "|" + type.FullName;
				Object cached;
				if (!s_Cache.TryGetValue(cacheKey, out cached) || cached.m_Destroyed)
				{
					cached = Placeholder(type, name);
					s_Cache[cacheKey] = cached;
				}
				if (cached != null) { result.Add(cached); }
			}
			return result.ToArray();
		}

		// ---- placeholders ----

		// A blank instance of an art type (Sprite, AudioClip, Material...), named after the asset.
		internal static Object Placeholder(Type type, string name)
		{
			Object asset;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = Prefab(null, name, null, null, null);
				return Pick(go, type);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type)) { asset = type.IsAbstract ? null : ScriptableObject.CreateInstance(type); }
			else if (type.IsAbstract || type == typeof(Object) || type == typeof(TextAsset)) { return null; }
			else
			{
				asset = (Object)Activator.CreateInstance(type, true);
			}
			if (asset != null) { asset.name = name; }
			return asset;
		}

		// The prefab the host describes in PlayerHost.PrefabBuilders, else the one its view file describes (see ViewFiles),
		// else a blank object named after the asset.
		static GameObject Prefab(string key, string name, string view, string root, string keyPrefix)
		{
			Engine.AssetMode++;
			try
			{
				Func<GameObject> builder;
				if (key == null || !PlayerHost.PrefabBuilders.TryGetValue(key, out builder))
				{
					return view != null ? ViewFiles.Build(view, name, root, keyPrefix) : new GameObject(name);
				}
				GameObject built = builder();
				foreach (Component c in built.GetComponentsInChildren<Component>(true))
				{
					c.m_PlaceholderFilled = true;
				}
				return built;
			}
			finally
			{
				Engine.AssetMode--;
			}
		}

		// Adds the component (and what it requires); its serialized fields of Object types get placeholders:
		// a child object for a GameObject or Component field, a separate prefab for a field named "...Prefab...",
		// a blank asset of the declared type otherwise.
		static Component AddPlaceholderComponent(GameObject go, Type type, int depth)
		{
			Component c = go.AddComponent(type);
			foreach (Component each in go.m_Components.ToArray())
			{
				if (!each.m_PlaceholderFilled)
				{
					each.m_PlaceholderFilled = true;
					FillPlaceholders(each, depth);
				}
			}
			return c;
		}

		internal static void FillPlaceholders(Component c, int depth, ICollection<string> keepEmpty = null)
		{
			if (c.GetType().Assembly == typeof(Object).Assembly) { return; }
			foreach (System.Reflection.FieldInfo f in Cloner.SerializedFields(c.GetType()))
			{
				Type ft = f.FieldType;
				// A [HideInInspector] field is set by the scripts, not by the prefab.
				if (!typeof(Object).IsAssignableFrom(ft) || (Object)f.GetValue(c) != null || Cloner.HasAttribute(f, "HideInInspector")
					|| (keepEmpty != null && keepEmpty.Contains(f.Name))) { continue; }
				Object value = PlaceholderFor(ft, f.Name, c.gameObject, depth);
				if (value != null) { f.SetValue(c, value); }
			}
		}

		static Object PlaceholderFor(Type type, string fieldName, GameObject owner, int depth)
		{
			bool isObject = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			if (!isObject) { return type == typeof(TextAsset) ? null : Placeholder(type, fieldName); }
			if (type.IsAbstract || depth >= 3) { return null; }
			GameObject child = new GameObject(fieldName);
			if (owner.transform is RectTransform || type == typeof(RectTransform)) { child.AddComponent(typeof(RectTransform)); }
			if (fieldName.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) < 0) { child.transform.SetParent(owner.transform, false); }
			if (type == typeof(GameObject)) { return child; }
			if (typeof(Transform).IsAssignableFrom(type)) { return child.transform; }
			return AddPlaceholderComponent(child, type, depth + 1);
		}
	}
}
