using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using UnityEngine.SceneManagement;


namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public abstract bool Update ();


		public abstract bool IsDone ();


		public abstract float Progress {
			get;
		}
		#region implemented abstract members of IEnumerator
		
		public object Current {
			get {
				return null;
			}
		}
		
		public bool MoveNext ()
		{
			return !IsDone ();
		}
		
		public void Reset ()
		{
		}
		#endregion
	}
	
	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		public abstract T GetAsset<T> () where T : UnityEngine.Object;

		public abstract UnityEngine.Object GetAssetObject ();
    }

    public abstract class AssetBundleLoadAllAssetsOperation : AssetBundleLoadOperation
    {
        public abstract UnityEngine.Object[] GetAllAssets();
    }

    public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
    {
        readonly UnityEngine.Object m_SimulatedObject;

        public AssetBundleLoadAssetOperationSimulation (UnityEngine.Object simulatedObject)
        {
            m_SimulatedObject = simulatedObject;
        }

        #region implemented abstract members of AssetBundleLoadAssetOperation

        public override T GetAsset<T> ()
        {
            return m_SimulatedObject as T;
        }

        public override UnityEngine.Object GetAssetObject() {
            return m_SimulatedObject;
        }

        #endregion

        #region implemented abstract members of AssetBundleLoadOperation

        public override bool Update ()
        {
            return false;
        }

        public override bool IsDone ()
        {
            return true;
        }

        public override float Progress {
            get {
                return 1f;
            }
        }

        #endregion
    }

    public class AssetBundleLoadAllAssetsOperationSimulation : AssetBundleLoadAllAssetsOperation
    {
        readonly UnityEngine.Object[] _simulatedObjects;

        public AssetBundleLoadAllAssetsOperationSimulation(UnityEngine.Object[] simulatedObjects)
        {
            _simulatedObjects = simulatedObjects;
        }

        #region implemented abstract members of AssetBundleLoadOperation

        public override bool Update()
        {
            return false;
        }

        public override bool IsDone ()
        {
            return true;
        }

        #endregion

        public override UnityEngine.Object[] GetAllAssets()
        {
            return _simulatedObjects;
        }

        public override float Progress {
            get {
                return 1f;
            }
        }
    }

    public class AssetBundleLoadAllAssetsOperationFull : AssetBundleLoadAllAssetsOperation
    {
        protected string AssetBundleName;
        protected string RelativePath;
        protected Common.Assets.Scripts.Common.Tuple<AssetBundleLoadError, string> DownloadingError;
        protected System.Type Type;

        protected List<AssetBundleRequest> Requests = new List<AssetBundleRequest>();
        private bool _scanned;

        public AssetBundleLoadAllAssetsOperationFull(string bundleName, string relativePath, System.Type type)
        {
            AssetBundleName = bundleName;
            RelativePath = relativePath;
            Type = type;
        }

        public override UnityEngine.Object[] GetAllAssets()
        {
            if (Requests.Count > 0)
            {
                if (Requests.All(r => r.isDone))
                {
                    if (string.IsNullOrEmpty(RelativePath))
                    {
                        return Requests[0].allAssets;
                    }
                    else
                    {
                        return Requests.Select(r => r.asset).ToArray();
                    }
                }
            }
            return null;
        }

        public override bool Update()
        {
            if (Requests.Count != 0 || _scanned)
            {
                return false;
            }
            LoadedAssetBundle ab = AssetBundleManager.GetLoadedAssetBundle(AssetBundleName, out DownloadingError);
            if (ab != null)
            {
                if (string.IsNullOrEmpty(RelativePath))
                {
                    Requests.Add(ab.m_AssetBundle.LoadAllAssetsAsync(Type));
                }
                else
                {
                    RelativePath = RelativePath.ToLower();
                    var scenePaths = ab.m_AssetBundle.GetAllAssetNames();
                    foreach(var path in scenePaths.Where(assetName => assetName.Contains((AssetBundleName + "/" + RelativePath).ToLower())))
                    {
                        Requests.Add(ab.m_AssetBundle.LoadAssetAsync(path, Type));
                    }
                }
                _scanned = true;
                
                return false;
            }
            else
            {
                return true;
            }
        }

        public override bool IsDone ()
        {
            if (Requests.Count == 0)
            {
                if (DownloadingError != null) {
                    Debug.LogError(DownloadingError.Item2);
                    return true;
                }
            }

            return (_scanned && Requests.Count == 0) || (Requests.Count > 0 && Requests.All(r => r.isDone));
        }

        public override float Progress {
            get {
                if (Requests.Count == 0)
                {
                    return 1;
                }
                int requestCount = Requests.Count;
                int doneRequestCount = Requests.Count(r => r.isDone);
                return ((float) doneRequestCount) / requestCount;
            }
        }
    }


    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
    {
        bool _localManifest;


        public AssetBundleLoadManifestOperation (string bundleName, string assetName, System.Type type, bool localManifest)
            : base (bundleName, assetName, type)
        {
            _localManifest = localManifest;
        }


        public override bool Update ()
        {
            base.Update();

            if (m_Request != null && m_Request.isDone) {
                if (_localManifest) {
                    AssetBundleManager.LocalAssetBundleManifestObject = GetAsset<AssetBundleManifest> ();
                } else {
                    AssetBundleManager.RemoteAssetBundleManifestObject = GetAsset<AssetBundleManifest> ();
                }
                return false;
            }

            return true;
        }
    }

    public class AssetBundleLoadBundleOperationSimulation : AssetBundleLoadOperation
    {
        protected string AssetBundleName;


        public AssetBundleLoadBundleOperationSimulation (string bundleName)
        {
            AssetBundleName = bundleName;
        }

        #region AssetBundleLoadOperation implementation

        public override bool Update ()
        {
            return false;
        }


        public override bool IsDone ()
        {
            return true;
        }

        public override float Progress {
            get {
                return 1;
            }
        }

        #endregion
    }

    public class AssetBundleLoadBundleOperationFull : AssetBundleLoadOperation 
    {
        protected string AssetBundleName;
        protected Common.Assets.Scripts.Common.Tuple<AssetBundleLoadError, string> DownloadingError;
        protected bool BundleLoaded;
        protected Action<AssetBundleLoadError> ErrorHandler;
        
        public AssetBundleLoadBundleOperationFull(string bundleName, Action<AssetBundleLoadError> errorHandler)
        {
            AssetBundleName = bundleName;
            ErrorHandler = errorHandler;
        }

        #region AssetBundleLoadOperation implementation

        public override bool Update ()
        {
            if (BundleLoaded) {
                return false;
            }
            
            LoadedAssetBundle ab = AssetBundleManager.GetLoadedAssetBundle (AssetBundleName, out DownloadingError);

            if (DownloadingError != null)
            {
                BundleLoaded = true;
                Debug.LogError(DownloadingError.Item2);
                if (ErrorHandler != null) ErrorHandler(DownloadingError.Item1);
                return false;
            }
            
            if (ab != null) {
                BundleLoaded = true;
                return false;
            }

            return true;
        }


        public override bool IsDone ()
        {
            return BundleLoaded;
        }


        public override float Progress {
            get {
                if (BundleLoaded) {
                    return 1;
                }
                
                return AssetBundleManager.GetBundleProgress(AssetBundleName);
            }
        }
        #endregion
    }

    /// <summary>
    /// Why a bundle could not be had: its file could not be opened, or the scene asked for could
    /// not be loaded from it.
    /// </summary>
    public enum AssetBundleLoadError
    {
        LoadFailed,
        LevelNotLoaded
    }

    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        protected string m_AssetBundleName;
        protected string m_AssetName;
        protected Common.Assets.Scripts.Common.Tuple<AssetBundleLoadError, string> m_DownloadingError;
        protected System.Type m_Type;
        protected AssetBundleRequest m_Request = null;

        public AssetBundleLoadAssetOperationFull (string bundleName, string assetName, System.Type type)
        {
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            m_Type = type;
        }

        public override T GetAsset<T> ()
        {
            return GetAssetObject() as T;
        }

        public override UnityEngine.Object GetAssetObject ()
        {
            if (m_Request != null && m_Request.isDone)
            {
                return m_Request.asset;
            }
            return null;
        }

        /// <summary>
        /// Asks the bundle for the asset once the bundle is loaded; true while it still waits.
        /// </summary>
        public override bool Update ()
        {
            if (m_Request != null)
            {
                return false;
            }

            LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
            if (bundle != null)
            {
                m_Request = bundle.m_AssetBundle.LoadAssetAsync(m_AssetName, m_Type);
                return false;
            }

            // A bundle that failed to load ends the wait; IsDone reports the error.
            return m_DownloadingError == null;
        }

        public override bool IsDone ()
        {
            if (m_Request == null && m_DownloadingError != null)
            {
                Debug.LogError(m_DownloadingError.Item2);
                return true;
            }

            return m_Request != null && m_Request.isDone;
        }

        public override float Progress {
            get {
                return m_Request != null ? m_Request.progress : 0;
            }
        }
    }

    /// <summary>
    /// Loads a scene kept in a bundle once the bundle is loaded.
    /// </summary>
    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        protected string AssetBundleName;
        protected string LevelName;
        protected bool IsAdditive;
        protected Common.Assets.Scripts.Common.Tuple<AssetBundleLoadError, string> DownloadingError;
        protected AsyncOperation Request;

        public AssetBundleLoadLevelOperation(string bundleName, string levelName, bool isAdditive)
        {
            AssetBundleName = bundleName;
            LevelName = levelName;
            IsAdditive = isAdditive;
        }

        public override bool Update()
        {
            if (Request != null)
            {
                return false;
            }

            LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(AssetBundleName, out DownloadingError);
            if (bundle != null)
            {
                Request = SceneManager.LoadSceneAsync(LevelName, IsAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
                if (Request == null)
                {
                    DownloadingError = new Common.Assets.Scripts.Common.Tuple<AssetBundleLoadError, string>(
                        AssetBundleLoadError.LevelNotLoaded,
                        string.Format("Scene {0} could not be loaded from bundle {1}.", LevelName, AssetBundleName));
                }
                return false;
            }

            return DownloadingError == null;
        }

        public override bool IsDone()
        {
            if (Request == null && DownloadingError != null)
            {
                Debug.LogError(DownloadingError.Item2);
                return true;
            }

            return Request != null && Request.isDone;
        }

        public override float Progress {
            get {
                return Request != null ? Request.progress : 0;
            }
        }
    }

    /// <summary>
    /// Keeps the loaded asset bundles by lower-case name, with a count of the holders of each, and
    /// moves the load operations on every frame. Bundles are files in the local bundle directory;
    /// the local manifest lists their dependencies, which load along with them.
    /// </summary>
    public class AssetBundleManager : MonoBehaviour
    {
        private const string ManifestAssetName = "AssetBundleManifest";

        /// <summary>
        /// A bundle being read from its file, and how many holders it will have when it is in.
        /// </summary>
        private class LoadingBundle
        {
            public AssetBundleCreateRequest Request;
            public int ReferencedCount;
        }

        private static AssetBundleManager _instance;
        private static string _localBundleDirectory;

        private static readonly Dictionary<string, LoadedAssetBundle> LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
        private static readonly Dictionary<string, LoadingBundle> LoadingBundles = new Dictionary<string, LoadingBundle>();
        private static readonly Dictionary<string, Common.Assets.Scripts.Common.Tuple<AssetBundleLoadError, string>> DownloadingErrors = new Dictionary<string, Common.Assets.Scripts.Common.Tuple<AssetBundleLoadError, string>>();
        private static readonly Dictionary<string, string[]> Dependencies = new Dictionary<string, string[]>();
        private static readonly List<AssetBundleLoadOperation> InProgressOperations = new List<AssetBundleLoadOperation>();

        /// <summary>
        /// The manifest of the bundles shipped with the game, set when Initialize's operation ends.
        /// </summary>
        public static AssetBundleManifest LocalAssetBundleManifestObject { get; set; }

        public static AssetBundleManifest RemoteAssetBundleManifestObject { get; set; }

        private static string LocalBundleDirectory
        {
            get
            {
                if (_localBundleDirectory == null)
                {
                    SetLocalBundleDirectory("/AssetBundles/");
                }
                return _localBundleDirectory;
            }
        }

        /// <summary>
        /// relativePath is under the streaming assets folder, e.g. "/AssetBundles/".
        /// </summary>
        public static void SetLocalBundleDirectory(string relativePath)
        {
            _localBundleDirectory = Application.streamingAssetsPath + relativePath;
        }

        /// <summary>
        /// Every bundle this build loads ships with it, so nothing is downloaded from the url.
        /// </summary>
        public static void SetServerBundleUrl(string url)
        {
        }

        /// <summary>
        /// Loads the manifest bundle, named after the bundle directory, and reads the local manifest
        /// from it.
        /// </summary>
        public static AssetBundleLoadManifestOperation Initialize()
        {
            EnsureInstance();

            string manifestBundleName = NormalizeName(Path.GetFileName(LocalBundleDirectory.TrimEnd('/', '\\')));
            LoadAssetBundleInternal(manifestBundleName, true);

            var operation = new AssetBundleLoadManifestOperation(manifestBundleName, ManifestAssetName, typeof(AssetBundleManifest), true);
            InProgressOperations.Add(operation);
            return operation;
        }

        /// <summary>
        /// Loads a bundle and its dependencies; each call is one more holder that UnloadAssetBundle
        /// gives back. A failed earlier load is tried again.
        /// </summary>
        public static AssetBundleLoadOperation LoadBundleAsync(string assetBundleName, Action<AssetBundleLoadError> errorHandler = null)
        {
            EnsureInstance();

            string name = NormalizeName(assetBundleName);
            LoadAssetBundleAndDependencies(name, true);

            var operation = new AssetBundleLoadBundleOperationFull(name, errorHandler);
            InProgressOperations.Add(operation);
            return operation;
        }

        /// <summary>
        /// Loads the bundle first if nobody has, without adding a holder to one already in.
        /// </summary>
        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, System.Type type)
        {
            EnsureInstance();

            string name = NormalizeName(assetBundleName);
            LoadAssetBundleAndDependencies(name, false);

            var operation = new AssetBundleLoadAssetOperationFull(name, assetName, type);
            InProgressOperations.Add(operation);
            return operation;
        }

        /// <summary>
        /// All assets of the type in a bundle, or only those under relativePath when it is given.
        /// </summary>
        public static AssetBundleLoadAllAssetsOperation LoadAllAssetsAsync(string assetBundleName, System.Type type, string relativePath)
        {
            EnsureInstance();

            string name = NormalizeName(assetBundleName);
            LoadAssetBundleAndDependencies(name, false);

            var operation = new AssetBundleLoadAllAssetsOperationFull(name, relativePath, type);
            InProgressOperations.Add(operation);
            return operation;
        }

        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
        {
            EnsureInstance();

            string name = NormalizeName(assetBundleName);
            LoadAssetBundleAndDependencies(name, false);

            var operation = new AssetBundleLoadLevelOperation(name, levelName, isAdditive);
            InProgressOperations.Add(operation);
            return operation;
        }

        /// <summary>
        /// The bundle once it and all its dependencies are loaded; null while they load, or with
        /// error set when one of them failed.
        /// </summary>
        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out Common.Assets.Scripts.Common.Tuple<AssetBundleLoadError, string> error)
        {
            string name = NormalizeName(assetBundleName);
            if (DownloadingErrors.TryGetValue(name, out error))
            {
                return null;
            }

            LoadedAssetBundle bundle;
            if (!LoadedAssetBundles.TryGetValue(name, out bundle))
            {
                return null;
            }

            string[] dependencies;
            if (Dependencies.TryGetValue(name, out dependencies))
            {
                foreach (string dependency in dependencies)
                {
                    if (DownloadingErrors.TryGetValue(dependency, out error))
                    {
                        return null;
                    }
                    if (!LoadedAssetBundles.ContainsKey(dependency))
                    {
                        return null;
                    }
                }
            }

            return bundle;
        }

        /// <summary>
        /// 1 for a loaded bundle, the read's progress for one being read, 0 otherwise.
        /// </summary>
        public static float GetBundleProgress(string assetBundleName)
        {
            string name = NormalizeName(assetBundleName);
            if (LoadedAssetBundles.ContainsKey(name))
            {
                return 1;
            }

            LoadingBundle loading;
            if (LoadingBundles.TryGetValue(name, out loading))
            {
                return loading.Request.progress;
            }

            return 0;
        }

        /// <summary>
        /// Whether the bundle is on this device: loaded already, or listed by the local manifest.
        /// </summary>
        public static bool IsBundleCached(string assetBundleName)
        {
            string name = NormalizeName(assetBundleName);
            if (LoadedAssetBundles.ContainsKey(name))
            {
                return true;
            }

            return LocalAssetBundleManifestObject != null &&
                   LocalAssetBundleManifestObject.GetAllAssetBundles().Contains(name);
        }

        /// <summary>
        /// Gives back one holder of the bundle; the last one unloads it, then its dependencies.
        /// </summary>
        public static void UnloadAssetBundle(string assetBundleName, bool unloadAllLoadedObjects)
        {
            string name = NormalizeName(assetBundleName);
            DownloadingErrors.Remove(name);
            if (!UnloadAssetBundleInternal(name, unloadAllLoadedObjects))
            {
                return;
            }

            string[] dependencies;
            if (Dependencies.TryGetValue(name, out dependencies))
            {
                Dependencies.Remove(name);
                foreach (string dependency in dependencies)
                {
                    UnloadAssetBundleInternal(dependency, unloadAllLoadedObjects);
                }
            }
        }

        private static string NormalizeName(string assetBundleName)
        {
            return assetBundleName.ToLowerInvariant();
        }

        private static void EnsureInstance()
        {
            if (_instance != null)
            {
                return;
            }

            var managerObject = new GameObject("AssetBundleManager");
            DontDestroyOnLoad(managerObject);
            _instance = managerObject.AddComponent<AssetBundleManager>();
        }

        private static void LoadAssetBundleAndDependencies(string name, bool addHolder)
        {
            LoadAssetBundleInternal(name, addHolder);

            if (LocalAssetBundleManifestObject == null)
            {
                return;
            }

            string[] dependencies = LocalAssetBundleManifestObject.GetAllDependencies(name);
            if (dependencies.Length == 0)
            {
                return;
            }

            Dependencies[name] = dependencies;
            foreach (string dependency in dependencies)
            {
                LoadAssetBundleInternal(dependency, addHolder);
            }
        }

        /// <summary>
        /// Starts reading the bundle's file unless it is loaded or being read. A new read starts
        /// with one holder; addHolder adds one to a bundle that is already there.
        /// </summary>
        private static void LoadAssetBundleInternal(string name, bool addHolder)
        {
            LoadedAssetBundle bundle;
            if (LoadedAssetBundles.TryGetValue(name, out bundle))
            {
                if (addHolder)
                {
                    bundle.m_ReferencedCount++;
                }
                return;
            }

            LoadingBundle loading;
            if (LoadingBundles.TryGetValue(name, out loading))
            {
                if (addHolder)
                {
                    loading.ReferencedCount++;
                }
                return;
            }

            DownloadingErrors.Remove(name);
            LoadingBundles.Add(name, new LoadingBundle
            {
                Request = AssetBundle.LoadFromFileAsync(Path.Combine(LocalBundleDirectory, name)),
                ReferencedCount = 1
            });
        }

        /// <summary>
        /// True when the last holder let go and the bundle was unloaded.
        /// </summary>
        private static bool UnloadAssetBundleInternal(string name, bool unloadAllLoadedObjects)
        {
            LoadedAssetBundle bundle;
            if (!LoadedAssetBundles.TryGetValue(name, out bundle))
            {
                return false;
            }

            bundle.m_ReferencedCount--;
            if (bundle.m_ReferencedCount > 0)
            {
                return false;
            }

            bundle.m_AssetBundle.Unload(unloadAllLoadedObjects);
            LoadedAssetBundles.Remove(name);
            return true;
        }

        private void Update()
        {
            // Finished reads become loaded bundles, or errors.
            foreach (var pair in LoadingBundles.ToList())
            {
                if (!pair.Value.Request.isDone)
                {
                    continue;
                }

                LoadingBundles.Remove(pair.Key);
                AssetBundle assetBundle = pair.Value.Request.assetBundle;
                if (assetBundle == null)
                {
                    DownloadingErrors[pair.Key] = new Common.Assets.Scripts.Common.Tuple<AssetBundleLoadError, string>(
                        AssetBundleLoadError.LoadFailed,
                        string.Format("Failed to load asset bundle {0} from {1}.", pair.Key, LocalBundleDirectory));
                }
                else
                {
                    LoadedAssetBundles[pair.Key] = new LoadedAssetBundle(assetBundle) { m_ReferencedCount = pair.Value.ReferencedCount };
                }
            }

            // Operations that need no more updates, or have ended, are dropped.
            for (int i = 0; i < InProgressOperations.Count;)
            {
                AssetBundleLoadOperation operation = InProgressOperations[i];
                if (operation.Update() && !operation.IsDone())
                {
                    i++;
                }
                else
                {
                    InProgressOperations.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// The bundles go with the manager, so a manager made later starts from nothing.
        /// </summary>
        private void OnDestroy()
        {
            if (_instance != this)
            {
                return;
            }

            foreach (LoadedAssetBundle bundle in LoadedAssetBundles.Values)
            {
                bundle.m_AssetBundle.Unload(false);
            }

            LoadedAssetBundles.Clear();
            LoadingBundles.Clear();
            DownloadingErrors.Clear();
            Dependencies.Clear();
            InProgressOperations.Clear();
            LocalAssetBundleManifestObject = null;
            RemoteAssetBundleManifestObject = null;
            _instance = null;
        }
    }
}
