/*
 * Loads an asset bundle through AssetBundleManager, trying up to MaxTry times when the error
 * callback fires. OnError records a failure during the awaited request. After each failed attempt
 * the error is logged, the attempt is counted and the flag is cleared for the next try. A null
 * request ends the load at once without retrying, and the first attempt without an error sets
 * Success true.
 */
using System;
using System.Collections;
using AssetBundles;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    public class LoadAssetBundle : PendingAction
    {
        public string AssetBundleName;
        public bool Success { get; private set; }
        public string ErrorMsg { get; private set; }
        public Action<float> ProgressUpdated;

        private AssetBundleLoadOperation _request;
        private bool _hasError;
        private AssetBundleLoadError _error;
        /// <summary>
        /// Not reset in DoThings, so a second run of the same instance starts with the tries
        /// already used.
        /// </summary>
        private int _tryCount;
        private const int MaxTry = 3;

        protected override IEnumerator DoThings()
        {
            ErrorMsg = string.Empty;

            while (_tryCount < MaxTry)
            {
                _request = AssetBundleManager.LoadBundleAsync(AssetBundleName, OnError);
                if (_request == null)
                {
                    Success = false;
                    ErrorMsg = string.Format("failed to load {0} bundle", AssetBundleName);
                    yield break;
                }
                yield return StartCoroutine(_request);
                // OnError must have run before the request coroutine finishes for the failure to
                // be seen here.
                if (_hasError == false)
                {
                    Success = true;
                    yield break;
                }
                Debug.LogError(string.Format("Load bundle {0} error: {1}", AssetBundleName, _error));

                _tryCount++;
                _hasError = false;
            }

            Success = false;
            ErrorMsg = string.Format("Asset bundle {0} download failed after {1} tries!", AssetBundleName, MaxTry); 
        }

        private void OnError(AssetBundleLoadError error)
        {
            _hasError = true;
            _error = error;
        }

        /// <summary>
        /// Forwards the current attempt's progress each frame, including during retries.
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
