/*
 * Switches to another level behind a loading screen that stays up for at least a minimum time. The
 * loading scene is added on top of the current one and its LoadingScreenParent is kept across
 * loads. A timer opens the minimum-time gate, listed bundles are unloaded and extra ones loaded in
 * order, and the level is then loaded either by scene name or from a bundle. The screen is removed
 * only after the timer has fired and SceneStartup reports it is done; then GamePlayContext, if
 * present, may start.
 */
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.SceneStartup;
using Scripts.Client.GamePlay;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    public class LevelTransition : PendingAction
    {
        public string LevelName;
        public string LoadingSceneName;

        public bool AutoContinueWhenFinish;
        public List<string> UnloadBundles = new List<string>();
        public List<string> ExtraLoadBundles = new List<string>();
        bool _canContinue;

        /// <summary>
        /// Static and shared by every instance; it is true from the start of DoThings to its end,
        /// so other code can check whether a transition is in progress.
        /// </summary>
        public static bool InTransition { get; private set; }

        /// <summary>
        /// Empty selects the SceneManager path in DoThings; only LoadLevelFromBundle sets it.
        /// </summary>
        private string _bundleName = string.Empty;
        /// <summary>
        /// Passed to Timer.Create as the minimum loading time; both factory methods default it to
        /// 3000.
        /// </summary>
        private int _minimumLoadingTimeMiniSec = 3000;

        protected override IEnumerator DoThings()
        {
            InTransition = true;
            Debug.LogWarning("Start loading level: " + LevelName);
            yield return null;
            // Additive so the current scene stays while the loading scene appears on top of it.
            SceneManager.LoadScene(LoadingSceneName, LoadSceneMode.Additive);
            // A scene loaded with LoadScene is only present from the next frame, so this wait lets
            // GameObject.Find see the loading screen.
            yield return null;

            GameObject loadingScreenParent = GameObject.Find("LoadingScreenParent");
            // Kept alive because LoadSceneAsync without a mode loads in single mode, which unloads
            // the open scenes, including the loading scene.
            DontDestroyOnLoad(loadingScreenParent);

            // Reset before the timer starts; the callback sets it once the minimum time has
            // passed, and the wait loop below depends on it.
            _canContinue = false;

            Timer.Create("Minimum loading time", _minimumLoadingTimeMiniSec, false, (timer) =>
            {
                _canContinue = true;
            });

            // Null or empty lists skip this step, and the same holds for ExtraLoadBundles below.
            if (UnloadBundles != null && UnloadBundles.Count > 0)
            {
                foreach (var unloadBundle in UnloadBundles)
                {
                    ResourceManager.UnloadAssetBundle(unloadBundle, true);
                }
            }

            ResourceManager.CleanUp();
            if (ExtraLoadBundles != null && ExtraLoadBundles.Count > 0)
            {
                foreach (var extraLoadBundle in ExtraLoadBundles)
                {
                    // Extra bundles load one after another; each must finish before the next
                    // starts and before the level itself loads.
                    yield return ResourceManager.LoadAssetBundle(extraLoadBundle).Coroutine;
                }
            }

            // No bundle name: load the level by scene name, logging progress every frame until the
            // operation is done.
            if (string.IsNullOrEmpty(_bundleName))
            {
                AsyncOperation async = SceneManager.LoadSceneAsync(LevelName);
                while (!async.isDone)
                {
                    Debug.LogWarning("Loading progress " + async.progress);
                    yield return null;
                }
            }
            else
            {
                AssetBundleLoadOperation request = AssetBundleManager.LoadLevelAsync(_bundleName, LevelName, false);
                if (request == null)
                {
                    // A null request ends the transition with an exception, leaving InTransition
                    // true and the loading screen up.
                    throw new System.Exception(string.Format("Failed to load scene {0} from bundle {1}!", LevelName, _bundleName));
                }
                yield return StartCoroutine(request);

                ResourceManager.UnloadAssetBundle(_bundleName, false);
            }

            // Both gates must open before the screen goes away: first the minimum time, then the
            // new scene's startup.
            while (!_canContinue)
            {
                yield return null;
            }

            while (!SceneStartup.SceneStartup.Instance.IsDone)
            {
                yield return null;
            }

            Destroy(loadingScreenParent);

            // The null check lets levels without a GamePlayContext instance use the same
            // transition.
            if (GamePlayContext.Instance != null)
            {
                GamePlayContext.Instance.GamePlayCanStart = true;
            }

            InTransition = false;
        }

        /// <summary>
        /// Creates the transition for a level loaded by scene name; _bundleName stays empty, which
        /// selects the SceneManager path.
        /// </summary>
        public static LevelTransition LoadLevel(string levelName, string loadingSceneName, List<string> unloadBundles, List<string> extraLoadBundles, int minimumLoadingTimeMiniSec = 3000, bool autoContinue = true)
        {
            var newPendingAction = PendingAction.CreateNew<LevelTransition>("Level Transition");

            newPendingAction.LevelName = levelName;
            newPendingAction.AutoContinueWhenFinish = autoContinue;
            newPendingAction.LoadingSceneName = loadingSceneName;
            newPendingAction._minimumLoadingTimeMiniSec = minimumLoadingTimeMiniSec;
            newPendingAction.UnloadBundles = unloadBundles;
            newPendingAction.ExtraLoadBundles = extraLoadBundles;

            return newPendingAction;
        }

        /// <summary>
        /// Same as LoadLevel but sets _bundleName, so DoThings loads the level through
        /// AssetBundleManager and unloads that bundle afterwards.
        /// </summary>
        public static LevelTransition LoadLevelFromBundle(string bundleName, string levelName, string loadingSceneName, List<string> unloadBundles, List<string> extraLoadBundles, int minimumLoadingTimeMiniSec = 3000, bool autoContinue = true)
        {
            var newPendingAction = PendingAction.CreateNew<LevelTransition>("Level Transition");

            newPendingAction.LevelName = levelName;
            newPendingAction.AutoContinueWhenFinish = autoContinue;
            newPendingAction._bundleName = bundleName;
            newPendingAction.LoadingSceneName = loadingSceneName;
            newPendingAction._minimumLoadingTimeMiniSec = minimumLoadingTimeMiniSec;
            newPendingAction.UnloadBundles = unloadBundles;
            newPendingAction.ExtraLoadBundles = extraLoadBundles;

            return newPendingAction;
        }
    }
}
