/*
 * Takes the app from launch to the first game screen. Asset bundles load in sequence while
 * progress is shown, the audio players start, and an update check can halt the run. Then the
 * device's social platform signs in, and login starts in the background while config data loads.
 * InitializeAndLogin drives this in order and waits on flags that network and sign-in callbacks
 * set: _needUpdate, _userAuthenticated, _dailyBonus and the static PlatformSpecificUserId. Sign-in
 * must finish before StartLogin runs, because the login request reads PlatformSpecificUserId. On
 * success StartGame pushes the tutorial intro or the main screen, and then the daily bonus screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.Common.App42Cloud;
using UnityEngine.SocialPlatforms;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.Audio;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.Helpers;
using AssetBundles;
using SmartLocalization;
using TMPro;
using static Common.Assets.Scripts.Common.HttpMessages.LoginMessage;
using static Common.Assets.Scripts.Common.GlobalCommon;
using Scripts.Client.GamePlay.Hero;
using Assets.Scripts.Client.GamePlay.Configs;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using static SellaRo.Assets.Scripts.Common.HttpMessages.CheckForUpdateMessage;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class StartupScreen : ScreenLogic
    {
        /// <summary>
        /// Static, so the id outlives this screen and a later instance started with Relogin can
        /// still send it. It stays empty unless a sign-in callback succeeds.
        /// </summary>
        static public string PlatformSpecificUserId = string.Empty;

        public TMPro.TMP_Text LoadingText;
        public ProgressBar LoadingBar;

        /// <summary>
        /// When false, bundle loading and audio player initialization are skipped. The waits for
        /// the players to be Ready still run, so the players must already have been initialized.
        /// </summary>
        [HideInInspector]
        public bool NeedLoadAssets = true;
        [HideInInspector]
        public bool Relogin;

        /// <summary>
        /// Set by the update-check success callback. It is read only after
        /// OnlineUserDataAdapter.NeedUpdateChecked turns true.
        /// </summary>
        bool _needUpdate = false;
        /// <summary>
        /// Either sign-in callback sets this to true whether or not sign-in succeeded, so the wait
        /// loops end on failure as well.
        /// </summary>
        bool _userAuthenticated = false;

        /// <summary>
        /// Starts empty and is replaced by the list from the login response. StartGame opens the
        /// daily bonus screen only when the list has entries.
        /// </summary>
        List<ClientRewardBase> _dailyBonus = new List<ClientRewardBase>();

        void Start()
        {
            // Makes Google Play Games the active Social platform, which the
            // Social.Active.localUser calls below go through.
            GooglePlayGames.PlayGamesPlatform.Activate();
        }

        protected override void OnAfterFadein()
        {
            // The startup sequence begins only once the fade-in has finished, and it runs as a
            // named pending action.
            PendingAction.CreateNew("Initialize Things", InitializeAndLogin);
        }

        IEnumerator InitializeAndLogin()
        {
            // Load assets
            if (NeedLoadAssets)
            {
                // The resource manager is initialized before any bundle is loaded from it.
                yield return ResourceManager.Initialize();

                // The cache state of each bundle is logged here and again after loading, so the
                // two snapshots can be compared in the in-game debug log.
                InGameDebugManager.Instance.Append("Before load asset bundles...");
                InGameDebugManager.Instance.Append("Sfx cached " + AssetBundleManager.IsBundleCached("Sfx"));
                InGameDebugManager.Instance.Append("Music cached " + AssetBundleManager.IsBundleCached("Music"));
                InGameDebugManager.Instance.Append("GlobalCommon cached " + AssetBundleManager.IsBundleCached("GlobalCommon"));
                InGameDebugManager.Instance.Append("UICommon cached " + AssetBundleManager.IsBundleCached("UICommon"));
                InGameDebugManager.Instance.Append("Tutorials cached " + AssetBundleManager.IsBundleCached("Tutorials"));
                InGameDebugManager.Instance.Append("HeroesAndMonsters cached " + AssetBundleManager.IsBundleCached("HeroesAndMonsters"));
                InGameDebugManager.Instance.Append("Menu cached " + AssetBundleManager.IsBundleCached("Menu"));

                LoadingText.text = LanguageManager.Instance.GetTextValue("UI.StartupScreen.LoadingAudio");

                // Bundles load one at a time, each reporting to the loading bar through
                // OnProgressUpdated, and the status text changes between groups.
                yield return ResourceManager.LoadAssetBundle("Sfx", null, OnProgressUpdated).Coroutine;
                yield return ResourceManager.LoadAssetBundle("Music", null, OnProgressUpdated).Coroutine;

                LoadingText.text = LanguageManager.Instance.GetTextValue("UI.StartupScreen.LoadingAssets");

                yield return ResourceManager.LoadAssetBundle("GlobalCommon", null, OnProgressUpdated).Coroutine;
                yield return ResourceManager.LoadAssetBundle("UICommon", null, OnProgressUpdated).Coroutine;
                yield return ResourceManager.LoadAssetBundle("Tutorials", null, OnProgressUpdated).Coroutine;

                LoadingText.text = LanguageManager.Instance.GetTextValue("UI.StartupScreen.LoadingHeroes");

                yield return ResourceManager.LoadAssetBundle("HeroesAndMonsters", null, OnProgressUpdated).Coroutine;

                LoadingText.text = LanguageManager.Instance.GetTextValue("UI.StartupScreen.LoadingUI");

                yield return ResourceManager.LoadAssetBundle("Menu", null, OnProgressUpdated).Coroutine;

                InGameDebugManager.Instance.Append("After load asset bundles...");
                InGameDebugManager.Instance.Append("Sfx cached " + AssetBundleManager.IsBundleCached("Sfx"));
                InGameDebugManager.Instance.Append("Music cached " + AssetBundleManager.IsBundleCached("Music"));
                InGameDebugManager.Instance.Append("GlobalCommon cached " + AssetBundleManager.IsBundleCached("GlobalCommon"));
                InGameDebugManager.Instance.Append("UICommon cached " + AssetBundleManager.IsBundleCached("UICommon"));
                InGameDebugManager.Instance.Append("Tutorials cached " + AssetBundleManager.IsBundleCached("Tutorials"));
                InGameDebugManager.Instance.Append("HeroesAndMonsters cached " + AssetBundleManager.IsBundleCached("HeroesAndMonsters"));
                InGameDebugManager.Instance.Append("Menu cached " + AssetBundleManager.IsBundleCached("Menu"));

                // Initialize Sound
                SFXPlayer.Instance.Initialize();
                // The audio players are initialized only after the Sfx and Music bundles have
                // loaded.
                MusicTrackPlayer.Instance.Initialize();
            }

            // The bar is hidden and a one-second pause follows. This happens even when asset
            // loading was skipped.
            LoadingBar.gameObject.SetActive(false);
            LoadingText.text = LanguageManager.Instance.GetTextValue("UI.StartupScreen.Loading");
            yield return new WaitForSeconds(1.0f);

            // Neither wait has a timeout; each ends only when its player reports Ready.
            while (!SFXPlayer.Instance.Ready)
                yield return null;

            while (!MusicTrackPlayer.Instance.Ready)
                yield return null;

            // The duration argument 1 is passed both to fade out every track and to fade in the
            // menu track.
            MusicTrackPlayer.Instance.FadeoutAll(1);
            MusicTrackPlayer.Instance.FadeinMusic(MusicTrackPlayer.MusicGroup.Menu, "Dark Side", 1);

            // Check update
            LoadingText.text = LanguageManager.Instance.GetTextValue("UI.StartupScreen.CheckingForUpdate");
            // The check runs asynchronously, and the loop below polls the adapter's flag. On a
            // network error a Retry popup calls CheckForUpdate again, and this loop keeps waiting
            // meanwhile.
            CheckForUpdate();
            while (!OnlineUserDataAdapter.NeedUpdateChecked)
                yield return null;

            // An outdated client gets a popup with no close button whose OK opens the store. The
            // sequence then ends, so login is never attempted.
            if (_needUpdate)
            {
                LoadingText.gameObject.SetActive(false);
                yield return ScreenStack.Instance.PopupNoCloseButton("You client version is too old, please update first.",
                                                             "OK", GoToAppStore);

                yield break;
            }

            // Authenticate
            if (!Relogin)
            {
                // Only iPhone and Android sign in. Other platforms log in with
                // PlatformSpecificUserId unchanged, which is empty on a first run.
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    LoadingText.text = LanguageManager.Instance.GetTextValue("UI.StartupScreen.AuthenticatingUser");
                    yield return StartCoroutine(AuthenticateGameCenterUser());
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    LoadingText.text = LanguageManager.Instance.GetTextValue("UI.StartupScreen.AuthenticatingUser");
                    yield return StartCoroutine(AuthenticateGooglePlayUser());
                }
            }

            // Start log in
            LoadingText.text = LanguageManager.Instance.GetTextValue("UI.StartupScreen.LoggingIn");
            // Login is started but not awaited, so the config loading below overlaps the network
            // request. The result is collected later through LoginFinished.
            StartLogin();

            // Initialize Cheatmanager
            CheatManager.Initialize();

            // Builds the cache of configuration

            // 3D Object of heroes
            yield return HeroFactory.Initialize("ConfigFiles", "HeroFactory").Coroutine;
            // The three config loaders run one after another, each awaited through its Coroutine.
            yield return GamePlayConfigManager.Initialize("ConfigFiles", "GamePlayConfigs").Coroutine;
            yield return UserHeroExperienceManager.Initialize("ConfigFiles", "UserHeroExpTable").Coroutine;
            

            GemBoardSettings.Initialize();
            BattleSettings.Initialize();

            // Unloading happens only after every config loader above has finished and both
            // settings classes have been initialized.
            ResourceManager.UnloadAssetBundle("Configfiles", true);

            // Waiting for login
            while (!OnlineUserDataAdapter.LoginFinished)
                yield return null;

            // The login outcome is read only after LoginFinished. A network error does not end
            // this wait, because its Retry popup calls StartLogin again.
            if (OnlineUserDataAdapter.LoginSuccess)
            {
                // The user id comes from the data cached by the login success callback.
                App42ClientManager.Instance.Initialize(ClientUserDataManager.Instance.UserData.UserId);

                LoadingText.gameObject.SetActive(false);
                // StartGame runs as its own coroutine, and this sequence ends here.
                StartCoroutine(StartGame());
            }
            else
            {
                // Under maintenance, the popup's close button is hidden by the setup callback and
                // OK has no action, so the player stays on this screen. An invalid user id or any
                // other reason throws, ending the coroutine with an exception.
                switch (OnlineUserDataAdapter.LoginFailedReason)
                {
                    case LoginFailReason.ServerUnderMaintenance:
                        yield return ScreenStack.Instance.PopupNoCloseButton("The server is under maintenance, please try login later.",
                                                                             "OK",
                                                                             null,
                                                                             popup =>
                                                                             {
                                                                                popup.ButtonClose.gameObject.SetActive(false);
                                                                             });

                        yield break;
                    case LoginFailReason.InvalidUserId:
                        throw new Exception("Invalid user id!");
                    default:
                        throw new ArgumentOutOfRangeException("reason");
                }
            }
        }

        void GoToAppStore()
        {
            Application.OpenURL("http://play.google.com/store/apps/details?id=net.velderen.heroesofelements");
        }

        void OnProgressUpdated(float progress)
        {
            LoadingBar.Value = progress;
        }

        /// <summary>
        /// A missing stored id defaults to -1. This method only reads the preference and never
        /// writes it. On success the user data is cached and the refresh event fires before the
        /// daily bonus list is stored, and StartGame later reads both. Any error starts a Retry
        /// popup that calls this method again.
        /// </summary>
        void StartLogin()
        {
            var storedUserId = PlayerPrefs.GetInt("UserIdPlayerPref", -1);
            var requestData = new LoginMessageRequestData
            {
                UserId = storedUserId,
                Platform = Application.platform,
                PlatformSpecificUserId = PlatformSpecificUserId
            };

            InGameDebugManager.Instance.Append(
                string.Format("In start login, relogin is {2}, the stored use id is {0}, the platform specific user id is {1}", storedUserId, PlatformSpecificUserId, Relogin));

            OnlineUserDataAdapter.Login(requestData,
                                        response =>
                                        {
                                            AnalyticsEventHelper.UserLoginSuccess(response.UserData.UserId);

                                            InGameDebugManager.Instance.Append(string.Format("Login success, the user id is {0}, and the user campaign progress is {1} {2}", response.UserData.UserId, response.UserData.Campaign.Race, response.UserData.Campaign.LevelOrder));
                                            // Cache the playerdata
                                            ClientUserDataManager.Instance.UserData = response.UserData;
                                            ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();

                                            _dailyBonus = response.DailyBonus;
                                        },
                                        (error, errorDetails) => StartCoroutine(OnLoginNetworkError(error, errorDetails)));
        }

        /// <summary>
        /// Only the success path sets _needUpdate. The NeedUpdateChecked flag polled in
        /// InitializeAndLogin belongs to the adapter.
        /// </summary>
        void CheckForUpdate()
        {
            OnlineUserDataAdapter.CheckForUpdate(response => _needUpdate = response.NeedUpdate,
                                                 (error, errorDetails) => StartCoroutine(OnCheckForUpdateNetworkError(error, errorDetails)));
        }

        /// <summary>
        /// Each failure opens another Retry popup, so repeated failures chain popups until a login
        /// attempt gets a response.
        /// </summary>
        IEnumerator OnLoginNetworkError(string error, string errorDetails)
        {
            InGameDebugManager.Instance.Append("Login error: " + error);
            InGameDebugManager.Instance.Append("Login error details: " + errorDetails);

            yield return ScreenStack.Instance.PopupNoCloseButton(error + " " + errorDetails,
                                                                 "Retry",
                                                                 StartLogin);
        }

        /// <summary>
        /// Same retry pattern as OnLoginNetworkError, but Retry re-runs the update check.
        /// </summary>
        IEnumerator OnCheckForUpdateNetworkError(string error, string errorDetails)
        {
            InGameDebugManager.Instance.Append("Error: " + error);
            InGameDebugManager.Instance.Append("Error details: " + errorDetails);

            yield return ScreenStack.Instance
                                    .PopupNoCloseButton(error + " " + errorDetails,
                                                        "Retry",
                                                        CheckForUpdate);
        }

        /// <summary>
        /// The campaign introduction is shown only on the first run ever, and only when the
        /// campaign stands at Area1 level order 1. Otherwise the main screen is pushed.
        /// </summary>
        IEnumerator StartGame()
        {
            // Check for tutorial
            if (FirstTimeEver() && 
                ClientUserDataManager.Instance.UserData.Campaign.Race == CampaignRace.Area1 && 
                ClientUserDataManager.Instance.UserData.Campaign.LevelOrder == 1)
            {
                yield return StartCoroutine(
                    ScreenStack.Instance
                               .PushScreenNew<CampaignIntroductionScreen>(
                                   "Screens/CampaignIntroductionScreen/Screen",
                                   null,
                                   ScreenFade.FadeinTypes.None
                               )
                );
            }
            else
            {
                yield return StartCoroutine(
                    ScreenStack.Instance
                               .PushScreenNew<MainScreen>(
                                   "Screens/MainScreen/Screen",
                                   null,
                                   ScreenFade.FadeinTypes.None
                               )
                );
            }


            // The setup callback hands the daily bonus screen the consecutive login day count
            // together with the rewards kept from login.
            if (_dailyBonus.Count > 0)
            {
                yield return StartCoroutine(
                    ScreenStack.Instance
                               .PushScreenNew<DailyBonusScreen>(
                                    "Screens/DailyBonusScreen/Screen",
                                    screen => screen.Setup(ClientUserDataManager.Instance.UserData.ConsequtiveLoginDayCount, _dailyBonus),
                                    ScreenFade.FadeinTypes.None,
                                    true,
                                    true,
                                    false
                               )
                );
            }

            // The first-run flag is cleared and this screen removed only after the next screens
            // have been pushed, so a first run reaches this point once.
            SetFirstTimeEver(false);
            ScreenStack.Instance.RemoveScreen(this);
        }

        #region For checking first time log in
        /// <summary>
        /// A missing key reads as 0, so a fresh install counts as the first time.
        /// </summary>
        bool FirstTimeEver()
        {
            return PlayerPrefs.GetInt("FirstTimeEver", 0) == 0;
        }

        /// <summary>
        /// Stores 0 for true and 1 for false, matching FirstTimeEver, and saves at once so the flag
        /// persists even if the app quits right after.
        /// </summary>
        public static void SetFirstTimeEver(bool firstTime)
        {
            PlayerPrefs.SetInt("FirstTimeEver", firstTime ? 0 : 1);
            PlayerPrefs.Save();
        }
        #endregion
        
        #region Authentication
        /// <summary>
        /// Returns at once on any other platform. Otherwise it waits until the callback sets
        /// _userAuthenticated.
        /// </summary>
        IEnumerator AuthenticateGameCenterUser()
        {
            if (Application.platform != RuntimePlatform.IPhonePlayer)
                yield break;

            Social.Active.localUser.Authenticate(GameCenterAuthenticated);

            while (!_userAuthenticated)
                yield return null;
        }

        IEnumerator AuthenticateGooglePlayUser()
        {
            if (Application.platform != RuntimePlatform.Android)
                yield break;

            // Same flow as AuthenticateGameCenterUser, with GooglePlayAuthenticated as the
            // callback.
            Social.Active.localUser.Authenticate(GooglePlayAuthenticated);

            while (!_userAuthenticated)
                yield return null;
        }

        /// <summary>
        /// On failure PlatformSpecificUserId keeps its previous value. The flag is set in both
        /// cases, so startup continues to login either way.
        /// </summary>
        void GameCenterAuthenticated(bool success)
        {
            if (success)
            {
                var localUser = Social.Active.localUser;

                InGameDebugManager.Instance.Append("Game center user authentication success!");
                InGameDebugManager.Instance.Append("Game center full player id is " + localUser.id);

                PlatformSpecificUserId = localUser.id;
            }
            else
            {
                InGameDebugManager.Instance.Append("Game center user authentication failed");
            }

            _userAuthenticated = true;
        }

        /// <summary>
        /// Mirrors GameCenterAuthenticated and also logs the user name and state on success.
        /// </summary>
        void GooglePlayAuthenticated(bool success)
        {
            if (success)
            {
                var localUser = Social.Active.localUser;

                InGameDebugManager.Instance.Append("Google Play user authentication success!");
                InGameDebugManager.Instance.Append("Google Play full user id is " + localUser.id);
                InGameDebugManager.Instance.Append("Google Play user name is " + localUser.userName);
                InGameDebugManager.Instance.Append("Google Play user state is " + localUser.state);

                PlatformSpecificUserId = localUser.id;
            }
            else
            {
                InGameDebugManager.Instance.Append("Google Play user authentication failed!");
            }

            _userAuthenticated = true;
        }
        #endregion
    }
}
