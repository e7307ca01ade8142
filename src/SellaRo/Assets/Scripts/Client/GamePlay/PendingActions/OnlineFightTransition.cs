/*
 * Runs the hand-off into an online fight as a pending action: it shows a loading screen that
 * survives scene loads, then waits until the screen has faded in, the network manager has reported
 * a constructed connection, and then a ready network setup, in that order. Event handlers set
 * private flags, and the coroutine polls those flags each frame. StartTransition creates the
 * action and sets the prefab path before Unity's Start begins the coroutine. Cancel is the other
 * way out: it removes the handlers, destroys the transition object and stops the action.
 */
using System;
using System.Collections;
using SellaRo.Assets.Scripts.Client.Network;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using UnityEngine;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.UI.BasicControls;
using Screen = Scripts.Client.UI.BasicControls.Screen;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    public class OnlineFightTransition : PendingAction
    {
        /// <summary>
        /// Resource path of the transition prefab, loaded under GlobalCommon in DoThings; the
        /// instance is passed along when the loading screen is instantiated.
        /// </summary>
        private const string PrefabPath = "Prefabs/LevelTransition";

        /// <summary>
        /// Loading screen prefab path; StartTransition sets it right after creation, and DoThings
        /// reads it only after its first yielded frame.
        /// </summary>
        public string ScreenPrefabPath;
        private bool _loadingScreenFadeinFinished;
        private bool _connectionConstructed;
        private bool _networkSetupReady;
        private OnlineFightWaitingScreen _waitingScreen;
        private GameObject _transition;
        
        protected override IEnumerator DoThings()
        {
            _networkSetupReady = false;
            // Handlers are attached before any waiting, so events that fire while the loading
            // screen is still fading in are kept in the flags and not lost.
            MyNetworkManager.Instance.NetworkSetupReady += OnNetworkSetupReady;
            MyNetworkManager.Instance.ConnectionConstructed += OnConnectionConstructed;
            var transitionPrefab = ResourceManager.LoadAsset<UnityEngine.Object>("GlobalCommon", PrefabPath);

            var transition = (GameObject) Instantiate(transitionPrefab);
            _transition = transition;

            // Kept alive across scene loads so the transition survives a scene change during the
            // wait.
            DontDestroyOnLoad(transition);
            yield return null;

            var loadingScreen = ResourceManager.InstantiatePrefab("Menu", ScreenPrefabPath, transition, Vector3.zero, Quaternion.identity)
                .GetComponent<Screen>();
            // Only a flag is set here; the loop below polls it, so a fade-in that finishes at any
            // point is seen on the next frame.
            loadingScreen.OnAfterFadein = action => { _loadingScreenFadeinFinished = true; };
            loadingScreen.FadeinType = ScreenFade.FadeinTypes.Transparency;
            DontDestroyOnLoad(loadingScreen.gameObject);
            _waitingScreen = loadingScreen.gameObject.GetComponent<OnlineFightWaitingScreen>();

            while (!_loadingScreenFadeinFinished)
            {
                yield return null;
            }

            // These loops have no timeout; if either event never fires, the action waits until
            // Cancel ends it.
            while (!_connectionConstructed)
            {
                yield return null;
            }
            
            // The waiting screen is updated between the two network stages, after the connection
            // exists and before setup is awaited.
            _waitingScreen.SetConnectionConstructed();

            while (!_networkSetupReady)
            {
                yield return null;
            }

            // Handlers are removed here or in Cancel; stopping or destroying the action otherwise
            // leaves them attached.
            MyNetworkManager.Instance.NetworkSetupReady -= OnNetworkSetupReady;
            MyNetworkManager.Instance.ConnectionConstructed -= OnConnectionConstructed;

            GamePlayContext.Instance.FadeinCamera(GamePlayContext.Instance.GamePlayMainCamera);

            // The coroutine waits for the fade-out to complete before destroying the transition
            // object.
            yield return loadingScreen.Fadeout(ScreenFade.FadeoutTypes.Transparency, false, null);

            Destroy(transition.gameObject);
        }

        /// <summary>
        /// Ends a transition whose match failed: the loading screen goes, and no handler is left.
        /// </summary>
        public void Cancel()
        {
            MyNetworkManager.Instance.NetworkSetupReady -= OnNetworkSetupReady;
            MyNetworkManager.Instance.ConnectionConstructed -= OnConnectionConstructed;
            if (_transition != null)
            {
                Destroy(_transition);
            }
            // Stop destroys this action's GameObject, and PendingAction.OnDestroy then raises
            // OnFinished if it has not been raised yet.
            Stop();
        }

        private void OnNetworkSetupReady()
        {
            _networkSetupReady = true;
        }

        private void OnConnectionConstructed()
        {
            _connectionConstructed = true;
        }
        
        public static OnlineFightTransition StartTransition(string loadingScreenPrefabPath)
        {
            // CreateNew<T> leaves Perform null, so the overridden DoThings is what runs.
            var action = CreateNew<OnlineFightTransition>("Online Fight Transition", null);
            action.ScreenPrefabPath = loadingScreenPrefabPath;
            return action;
        }
    }
}
