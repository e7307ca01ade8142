/*
 * Loads one named asset of AssetType, from Resources through Resources.LoadAsync when
 * AssetBundleName matches assets/resources ignoring case, and otherwise from a bundle through
 * AssetBundleManager. Callers read LoadedAsset, Success and Error after the coroutine ends; a null
 * request on either path sets Success false with a message.
 */
using System;
using System.Collections;
using AssetBundles;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    public class LoadAssetAsync : PendingAction
    {
        public string AssetBundleName;
        public string AssetName;
        public Type AssetType;
        public UnityEngine.Object LoadedAsset { get; private set; }
        public bool Success { get; private set; }
        public string Error { get; private set; }
        public Action<float> ProgressUpdated;

        private ResourceRequest _request;

        protected override IEnumerator DoThings()
        {
            if (String.Equals(AssetBundleName, "assets/resources", StringComparison.CurrentCultureIgnoreCase))
            {
                _request = Resources.LoadAsync(AssetName, AssetType);
                if (_request == null)
                {
                    Success = false;
                    Error = string.Format("failed to load {0} from resources folder", AssetName);
                    yield break;
                }
                // Yielding the ResourceRequest resumes only after the load is done, so asset is
                // ready on the next line.
                yield return _request;
                LoadedAsset = _request.asset;
            }
            else
            {
                // This request is a local rather than _request, so Update reports no progress for
                // bundle loads.
                AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(AssetBundleName, AssetName, AssetType);
                if (request == null)
                {
                    Success = false;
                    Error = string.Format("failed to load {0} from bundle {1}", AssetName, AssetBundleName);
                    yield break;
                }
                yield return StartCoroutine(request);
                LoadedAsset = request.GetAssetObject();
            }

            Success = true;
            Error = string.Empty;
        }
        /// <summary>
        /// Forwards the Resources load progress each frame while a request exists.
        /// </summary>
        private void Update()
        {
            if (ProgressUpdated != null && _request != null)
            {
                ProgressUpdated(_request.progress);
            }
        }
    }
}
