using System;
using System.Collections;
using System.Linq;
using AssetBundles;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Scripts.Client.Common
{
    /// <summary>
    /// Loads assets and prefabs by bundle name and path inside the bundle; the bundle name
    /// "assets/resources" means the Resources folder. The synchronous loads need the bundle loaded
    /// already; the asynchronous ones load it when nobody has.
    /// </summary>
    public static class ResourceManager
    {
        public const string ResourcesFolderName = "assets/resources";

        /// <summary>
        /// Reads the bundle manifest; yield on it before loading bundles.
        /// </summary>
        public static IEnumerator Initialize()
        {
            return AssetBundleManager.Initialize();
        }

        /// <summary>
        /// Frees assets nothing uses any more, after a bundle swap or a scene change.
        /// </summary>
        public static void CleanUp()
        {
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        /// <summary>
        /// Loads a bundle (one more holder of it). onProgress hears its progress, 0 to 1, each frame.
        /// </summary>
        public static PendingAction LoadAssetBundle(string assetBundleName, Action<PendingAction> onFinished = null, Action<float> onProgress = null)
        {
            var action = PendingAction.CreateNew<LoadAssetBundle>("Load asset bundle " + assetBundleName, onFinished);
            action.AssetBundleName = assetBundleName;
            action.ProgressUpdated = onProgress;
            return action;
        }

        /// <summary>
        /// Gives back one holder of the bundle; the last one unloads it, and with
        /// unloadAllLoadedObjects also the assets loaded from it.
        /// </summary>
        public static void UnloadAssetBundle(string assetBundleName, bool unloadAllLoadedObjects)
        {
            AssetBundleManager.UnloadAssetBundle(assetBundleName, unloadAllLoadedObjects);
        }

        /// <summary>
        /// The asset, or null (with an error logged) when the bundle is not loaded.
        /// </summary>
        public static T LoadAsset<T>(string assetBundleName, string assetName) where T : Object
        {
            if (IsResourcesFolder(assetBundleName))
            {
                return Resources.Load<T>(assetName);
            }

            AssetBundle bundle = GetLoadedBundle(assetBundleName);
            return bundle != null ? bundle.LoadAsset<T>(assetName) : null;
        }

        /// <summary>
        /// The sub-assets of one asset, e.g. the sprites cut from one texture.
        /// </summary>
        public static T[] LoadSubAssets<T>(string assetBundleName, string assetName) where T : Object
        {
            AssetBundle bundle = GetLoadedBundle(assetBundleName);
            return bundle != null ? bundle.LoadAssetWithSubAssets<T>(assetName) : new T[0];
        }

        /// <summary>
        /// onLoaded gets the asset when it is in; a missing asset is logged and onLoaded not called.
        /// </summary>
        public static PendingAction LoadAssetAsync<T>(string assetBundleName, string assetName, Action<T> onLoaded) where T : Object
        {
            var action = PendingAction.CreateNew<LoadAssetAsync>("Load asset " + assetName, finished =>
            {
                var load = (LoadAssetAsync) finished;
                T asset = load.LoadedAsset as T;
                if (asset == null)
                {
                    Debug.LogError(string.Format("Failed to load {0} from {1}. {2}", assetName, assetBundleName, load.Error));
                    return;
                }

                onLoaded(asset);
            });
            action.AssetBundleName = assetBundleName;
            action.AssetName = assetName;
            action.AssetType = typeof(T);
            return action;
        }

        /// <summary>
        /// All assets of the type in the bundle, or under relativePath when it is not empty.
        /// </summary>
        public static PendingAction LoadAllAssetsAsync<T>(string assetBundleName, string relativePath, Action<T[]> onLoaded) where T : Object
        {
            var action = PendingAction.CreateNew<LoadAllAssetsAsync>("Load all assets " + relativePath, finished =>
            {
                var load = (LoadAllAssetsAsync) finished;
                if (load.LoadedAssets == null)
                {
                    Debug.LogError(string.Format("Failed to load assets {0} from {1}. {2}", relativePath, assetBundleName, load.Error));
                    return;
                }

                onLoaded(load.LoadedAssets.OfType<T>().ToArray());
            });
            action.AssetBundleName = assetBundleName;
            action.RelativePath = relativePath;
            action.AssetType = typeof(T);
            return action;
        }

        /// <summary>
        /// A copy of the prefab, under parent when one is given; dontDestroyOnLoad (with no parent)
        /// keeps it across scene loads.
        /// </summary>
        public static GameObject InstantiatePrefab(string assetBundleName, string prefabPath, GameObject parent = null, bool dontDestroyOnLoad = false)
        {
            GameObject prefab = LoadPrefab(assetBundleName, prefabPath);
            if (prefab == null)
            {
                return null;
            }

            GameObject instance = Instantiate(prefab, parent);
            if (dontDestroyOnLoad)
            {
                Object.DontDestroyOnLoad(instance);
            }
            return instance;
        }

        /// <summary>
        /// position and rotation are local to parent, or in the world when parent is null.
        /// </summary>
        public static GameObject InstantiatePrefab(string assetBundleName, string prefabPath, GameObject parent, Vector3 position, Quaternion rotation)
        {
            GameObject instance = InstantiatePrefab(assetBundleName, prefabPath, parent);
            if (instance != null)
            {
                instance.transform.localPosition = position;
                instance.transform.localRotation = rotation;
            }
            return instance;
        }

        /// <summary>
        /// A UI prefab under parent; anchoredPosition, when given, places it in the parent's
        /// rectangle.
        /// </summary>
        public static GameObject InstantiateRectTransformPrefab(string assetBundleName, string prefabPath, GameObject parent, Vector2? anchoredPosition = null)
        {
            GameObject instance = InstantiatePrefab(assetBundleName, prefabPath, parent);
            if (instance != null)
            {
                PlaceRectTransform(instance, anchoredPosition);
            }
            return instance;
        }

        /// <summary>
        /// Loads the prefab without blocking, then makes the copy (position local to parent) and
        /// hands it to onInstantiated.
        /// </summary>
        public static PendingAction InstantiatePrefabAsync(string assetBundleName, string prefabPath, GameObject parent, Vector3 position, Action<GameObject> onInstantiated = null)
        {
            return LoadAssetAsync<GameObject>(assetBundleName, prefabPath, prefab =>
            {
                GameObject instance = Instantiate(prefab, parent);
                instance.transform.localPosition = position;
                if (onInstantiated != null)
                {
                    onInstantiated(instance);
                }
            });
        }

        public static PendingAction InstantiateRectTransformPrefabAsync(string assetBundleName, string prefabPath)
        {
            return LoadAssetAsync<GameObject>(assetBundleName, prefabPath, prefab => Object.Instantiate(prefab));
        }

        private static bool IsResourcesFolder(string assetBundleName)
        {
            return string.Equals(assetBundleName, ResourcesFolderName, StringComparison.OrdinalIgnoreCase);
        }

        private static AssetBundle GetLoadedBundle(string assetBundleName)
        {
            global::Common.Assets.Scripts.Common.Tuple<AssetBundleLoadError, string> error;
            LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName, out error);
            if (bundle == null)
            {
                Debug.LogError(error != null ? error.Item2 : string.Format("Asset bundle {0} is not loaded.", assetBundleName));
                return null;
            }
            return bundle.m_AssetBundle;
        }

        private static GameObject LoadPrefab(string assetBundleName, string prefabPath)
        {
            GameObject prefab = LoadAsset<GameObject>(assetBundleName, prefabPath);
            if (prefab == null)
            {
                Debug.LogError(string.Format("Prefab {0} not found in {1}.", prefabPath, assetBundleName));
            }
            return prefab;
        }

        private static GameObject Instantiate(GameObject prefab, GameObject parent)
        {
            return parent != null ? Object.Instantiate(prefab, parent.transform) : Object.Instantiate(prefab);
        }

        private static void PlaceRectTransform(GameObject instance, Vector2? anchoredPosition)
        {
            RectTransform rectTransform = instance.transform as RectTransform;
            if (rectTransform != null && anchoredPosition.HasValue)
            {
                rectTransform.anchoredPosition = anchoredPosition.Value;
            }
        }
    }
}
