/*
 * Loads every asset of AssetType under RelativePath. When AssetBundleName is exactly
 * assets/resources it loads them synchronously with Resources.LoadAll; otherwise it loads them
 * asynchronously from a bundle through AssetBundleManager. Success, Error and LoadedAssets are set
 * when the coroutine ends. A null bundle request sets Success false with a message and leaves
 * LoadedAssets unset.
 */
using System;
using System.Collections;
using AssetBundles;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    public class LoadAllAssetsAsync : PendingAction
    {
        public string AssetBundleName;
        public string RelativePath = string.Empty;
        public Type AssetType;
        public UnityEngine.Object[] LoadedAssets { get; private set; }
        public bool Success { get; private set; }
        public string Error { get; private set; }
        public Action<float> ProgressUpdated;

        private AssetBundleLoadAllAssetsOperation _request;

        protected override IEnumerator DoThings()
        {
            // This comparison is case-sensitive, unlike the one in LoadAssetAsync.
            if (AssetBundleName == "assets/resources")
            {
                LoadedAssets = Resources.LoadAll(RelativePath, AssetType);
            }
            else
            {
                _request = AssetBundleManager.LoadAllAssetsAsync(AssetBundleName, AssetType, RelativePath);
                if (_request == null)
                {
                    Success = false;
                    Error = string.Format("failed to load assets from bundle {0}", AssetBundleName);
                    yield break;
                }
                yield return StartCoroutine(_request);
                LoadedAssets = _request.GetAllAssets();
            }

            Success = true;
            Error = string.Empty;
        }

        /// <summary>
        /// Progress is reported each frame only on the bundle path, since the Resources path never
        /// sets _request.
        /// </summary>
        private void Update()
        {
            if (ProgressUpdated != null && _request != null)
            { 
                ProgressUpdated(_request.Progress);
            }
        }
    }
}
