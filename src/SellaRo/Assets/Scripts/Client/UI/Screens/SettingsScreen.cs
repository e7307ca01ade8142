using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using UnityEngine.UI;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.BasicControls;
using Scripts.Client.Common;
using SmartLocalization;
using TMPro;
using SellaRo.Assets.Scripts.Client.FacebookUtils;
using SellaRo.Assets.Scripts.Client.SceneStartup;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Client.Audio;
using Debug = UnityEngine.Debug;
using Assets.Scripts.Client.Audio;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class SettingsScreen : ScreenLogic
    {
        public Button ButtonClose;
        public SlideToggle SfxSwitch;
        public SlideToggle MusicSwitch;
        public Button ButtonFacebook;
        public TMP_Text ButtonFacebookText;
        public Button ButtonGooglePlayGames;
        public TMP_Text ButtonGooglePlayGamesText;
        public GameObject GooglePlayPanel;
        public MyButton ButtonAppInvite;
        public TMP_Text AppInviteText;
        public Button ButtonFeedback;
        public TMP_Text PlayerNickname;
        public Button ButtonSetNickname;
        public Button ButtonSetPortrait;
        public Image UserPortrait;
        public Button ButtonViewTutorials;
        public TMP_Text ClientVersionText;

        private bool _facebookSessionValid;
        private bool _googlePlayLoggedIn;

        // Use this for initialization
        private void Start()
        {
            // First deal with Google Play
#if UNITY_ANDROID
            GooglePlayGames.PlayGamesPlatform platform = Social.Active as GooglePlayGames.PlayGamesPlatform;
            _googlePlayLoggedIn = platform.IsAuthenticated();
            GooglePlayPanel.SetActive(true);
            ButtonGooglePlayGames.onClick.AddListener(OnButtonGooglePlayGamesClicked);
            ButtonGooglePlayGamesText.text = (_googlePlayLoggedIn ?
                    LanguageManager.Instance.GetTextValue("UI.Common.Connected") : LanguageManager.Instance.GetTextValue("UI.Common.Disconnected"));
#else
            GooglePlayPanel.SetActive(false);
#endif
            // Second deal with Facebook
            _facebookSessionValid = MyFacebookManager.Instance.IsSessionValid();
            ButtonFacebookText.text = (_facebookSessionValid ?
                    LanguageManager.Instance.GetTextValue("UI.Common.Connected") : LanguageManager.Instance.GetTextValue("UI.Common.Disconnected"));

            ButtonAppInvite.onClick.AddListener(OnAppInviteClicked);
            ButtonAppInvite.VisuallyDisable(!_facebookSessionValid);
            AppInviteText.text = (ClientUserDataManager.Instance.UserData.FacebookInvitedFriends ?
                    LanguageManager.Instance.GetTextValue("UI.SettingsScreen.InviteText2") : LanguageManager.Instance.GetTextValue("UI.SettingsScreen.InviteText1"));

            ButtonFacebook.onClick.AddListener(OnButtonFacebookClicked);

            ButtonClose.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None));

            ButtonFeedback.onClick.AddListener(OnButtonFeedbackClicked);
            ButtonSetNickname.onClick.AddListener(OnSetNicknameClicked);
            ButtonViewTutorials.onClick.AddListener(OnViewTutorialsClicked);

            SfxSwitch.IsOn = SFXPlayer.Instance.OverallVolume > 0;
            SfxSwitch.OnValueChanged += OnSfxSwitched;

            MusicSwitch.IsOn = MusicTrackPlayer.Instance.Volume > 0;
            MusicSwitch.OnValueChanged += OnMusicSwitched;

            PlayerNickname.text = ClientUserDataManager.Instance.UserData.PlayerNickname;
            ClientVersionText.text = string.Format("UserId {4}, Client Version 1.{0}.{1}({2}){3}", ClientVersion.MajorVersion,
                ClientVersion.MinorVersion, ClientVersion.BuildNumber, string.Empty, ClientUserDataManager.Instance.UserData.UserId);

            UserPortrait.overrideSprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters",
                UserPortraitCommon.GetUserPortraitName(ClientUserDataManager.Instance.UserData.PortraitId));

            ButtonSetPortrait.onClick.AddListener(OnButtonSetPortraitClicked);
        }

        private void OnButtonSetPortraitClicked()
        {
            StartCoroutine(ScreenStack.Instance.PushScreenNew<SetUserPortraitPopup>("Screens/SetUserPortraitPopup/Screen",
                (screen) =>
                {
                    screen.UserPortraitIdChanged = OnUserPortraitIdChanged;
                }));
        }

        private void OnUserPortraitIdChanged(int newUserPortraitId)
        {
            UserPortrait.overrideSprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters",
                UserPortraitCommon.GetUserPortraitName(newUserPortraitId));

            MainScreen.Instance.GetSubPanel<SocialPanel>(3).RefreshUserInfo();
        }

        private void OnButtonFeedbackClicked()
        {
            StartCoroutine(ScreenStack.Instance.PushScreenNew<FeedbackScreen>("Screens/FeedbackScreen/Screen", null));
        }

        private void OnSetNicknameClicked()
        {
            StartCoroutine(ScreenStack.Instance.PushScreenNew<UserNicknamePopup>("Screens/UserNicknamePopup/Screen",
                (popup) =>
                {
                    popup.InputField.text = ClientUserDataManager.Instance.UserData.PlayerNickname;
                    popup.Finished += OnUserNicknameChanged;
                }));
        }

        private void OnUserNicknameChanged()
        {
            PlayerNickname.text = ClientUserDataManager.Instance.UserData.PlayerNickname;
            MainScreen.Instance.GetSubPanel<SocialPanel>(3).RefreshUserInfo();
        }
        private void OnViewTutorialsClicked()
        {
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<TutorialListScreen>("Screens/TutorialListScreen/Screen", null));
        }

        private void OnTestShareClicked()
        {
            if (!MyFacebookManager.Instance.IsSessionValid())
            {
                return;
            }
        }

        private void OnAppInviteClicked()
        {
            if (!MyFacebookManager.Instance.IsSessionValid())
            {
                ScreenStack.Instance.PopupNoCloseButton("To invite friends, you must login to Facebook first.", "OK", null, null, null);
            }
            else
            {
                MyFacebookManager.Instance.ShowAppRequest(OnAppInviteSuccess,
                    (error) =>
                    {
                        InGameDebugManager.Instance.Append(error);
                    });
            }
        }

        private void OnAppInviteSuccess(string result)
        {
            InGameDebugManager.Instance.Append(result);
            PlayerInviteFacebookFriendsMessage message = new PlayerInviteFacebookFriendsMessage(new PlayerInviteFacebookFriendsMessage.RequestData()
            {
                UserId = ClientUserDataManager.Instance.UserData.UserId
            });

            PendingAction action = HttpMessageManager.SendHttpMessage(message, OnGetInviteRewardsSuccess);
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", action);
        }

        private void OnGetInviteRewardsSuccess(PlayerInviteFacebookFriendsMessage.ResponseData response)
        {
            if (response.DiamondRewards > 0)
            {
                ClientUserDataManager.Instance.UserData.InventoryData.Diamond += response.DiamondRewards;
                ClientUserDataManager.Instance.UserData.FacebookInvitedFriends = true;
                AppInviteText.text = LanguageManager.Instance.GetTextValue("UI.SettingsScreen.InviteText2");

                StartCoroutine(ScreenStack.Instance.PushScreenNew<FacebookInviteRewardScreen>("Screens/FacebookInviteRewardScreen/Screen", null));
            }
        }

        private void OnButtonFacebookClicked()
        {
            if (_facebookSessionValid)
            {
                MyFacebookManager.Instance.Logout();
                _facebookSessionValid = false;
                ButtonFacebookText.text = LanguageManager.Instance.GetTextValue("UI.Common.Disconnected");
                ButtonAppInvite.VisuallyDisable(true);
            }
            else
            {
                MyFacebookManager.Instance.Login(OnLoginFacebookSuccess, OnLoginError);
            }
        }

        private void OnButtonGooglePlayGamesClicked()
        {
#if UNITY_ANDROID
            if (_googlePlayLoggedIn)
            {
                GooglePlayGames.PlayGamesPlatform platform = Social.Active as GooglePlayGames.PlayGamesPlatform;
                platform.SignOut();
                _googlePlayLoggedIn = false;
                ButtonGooglePlayGamesText.text = LanguageManager.Instance.GetTextValue("UI.Common.Disconnected");
            }
            else
            {
                Social.Active.localUser.Authenticate((success) => GooglePlayAuthenticated(success));
            }
#endif
        }

        private void GooglePlayAuthenticated(bool success)
        {
#if UNITY_ANDROID
            if (success)
            {
                ILocalUser user = Social.Active.localUser;
                InGameDebugManager.Instance.Append("Google Play user authentication success!");
                InGameDebugManager.Instance.Append("Google Play full user id is " + user.id);
                InGameDebugManager.Instance.Append("Google Play user name is " + user.userName);
                InGameDebugManager.Instance.Append("Google Play user state is " + user.state);
                _googlePlayLoggedIn = true;
                ButtonGooglePlayGamesText.text = LanguageManager.Instance.GetTextValue("UI.Common.Connected");

                if (ClientUserDataManager.Instance.UserData.PlatformSpecificUserId == string.Empty)
                {
                    CheckForExistingPlatformSpecificUserMessage message = new CheckForExistingPlatformSpecificUserMessage(new CheckForExistingPlatformSpecificUserMessage.RequestData()
                    {
                        UserId = ClientUserDataManager.Instance.UserData.UserId,
                        PlatformSpecificUserId = user.id
                    });

                    PendingAction action = HttpMessageManager.SendHttpMessage(message,
                        (CheckForExistingPlatformSpecificUserMessage.ResponseData response) =>
                        {
                            if (!response.UserExisted)
                            {
                                TitleSceneStartup.Relogin = true;
                                StartupScreen.PlatformSpecificUserId = user.id;
                                LevelTransition.LoadLevel("TitleScene", "LoadingScene", new List<string>(), new List<string>(), 10, true);
                            }
                            else
                            {
                                ScreenStack.Instance.PopupExtraButton("Connecting to this account will replace your current saved game, do you want to continue?",
                                    "Cancel", "OK", () =>
                                {
                                    GooglePlayGames.PlayGamesPlatform platform = Social.Active as GooglePlayGames.PlayGamesPlatform;
                                    platform.SignOut();
                                    _googlePlayLoggedIn = false;
                                    ButtonGooglePlayGamesText.text = LanguageManager.Instance.GetTextValue("UI.Common.Disconnected");
                                }, () =>
                                {
                                    // We have a old user, we must use this user id to login after titlescreen is restarted.
                                    TitleSceneStartup.Relogin = true;
                                    StartupScreen.PlatformSpecificUserId = user.id;
                                    LevelTransition.LoadLevel("TitleScene", "LoadingScene", new List<string>(), new List<string>(), 10, true);
                                });
                            }
                        }, OnCheckExistingGooglePlayUserNetworkError);

                    LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", action);
                }
                else
                {
                    if (ClientUserDataManager.Instance.UserData.PlatformSpecificUserId != user.id)
                    {
                        // We are going to switch to another account
                        CheckForExistingPlatformSpecificUserMessage message = new CheckForExistingPlatformSpecificUserMessage(new CheckForExistingPlatformSpecificUserMessage.RequestData()
                        {
                            UserId = ClientUserDataManager.Instance.UserData.UserId,
                            PlatformSpecificUserId = user.id
                        });

                        PendingAction action = HttpMessageManager.SendHttpMessage(message,
                            (CheckForExistingPlatformSpecificUserMessage.ResponseData response) =>
                            {
                                if (!response.UserExisted)
                                {
                                    PlayerPrefs.SetInt("UserIdPlayerPref", -1);
                                    PlayerPrefs.Save();
                                    StartupScreen.SetFirstTimeEver(true);

                                    TitleSceneStartup.Relogin = true;
                                    StartupScreen.PlatformSpecificUserId = user.id;
                                    LevelTransition.LoadLevel("TitleScene", "LoadingScene", new List<string>(), new List<string>(), 10, true);
                                }
                                else
                                {
                                    ScreenStack.Instance.PopupNoCloseButton("Connecting to this account will replace your current saved game, you can switch back to your previous account later.",
                                        "OK", () =>
                                        {
                                            PlayerPrefs.SetInt("UserIdPlayerPref", -1);
                                            PlayerPrefs.Save();

                                            // We have a old user, we must use this user id to login after titlescreen is restarted.
                                            TitleSceneStartup.Relogin = true;
                                            StartupScreen.PlatformSpecificUserId = user.id;
                                            LevelTransition.LoadLevel("TitleScene", "LoadingScene", new List<string>(), new List<string>(), 10, true);
                                        }, null);
                                }
                            }, OnCheckExistingGooglePlayUserNetworkError);

                        LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", action);
                    }
                    else
                    {
                        // It is the same user, so just do nothing
                    }
                }
            }
            else
            {
                InGameDebugManager.Instance.Append("Google Play user authentication failed!");
                _googlePlayLoggedIn = false;
            }
#endif
        }

        private void OnCheckExistingGooglePlayUserNetworkError(string error, string errorDetails)
        {
#if UNITY_ANDROID
            GooglePlayGames.PlayGamesPlatform platform = Social.Active as GooglePlayGames.PlayGamesPlatform;
            platform.SignOut();
            _googlePlayLoggedIn = false;
            ButtonGooglePlayGamesText.text = LanguageManager.Instance.GetTextValue("UI.Common.Disconnected");

            ScreenStack.Instance.PopupNoCloseButton("Network error, please try again.", "OK", null, null, null);
#endif
        }

        private void OnLogoutFacebookClicked()
        {
            MyFacebookManager.Instance.Logout();
            ButtonFacebook.interactable = true;
        }

        private void OnLoginError(string error)
        {
            Debug.LogWarning("Facebook login error " + error);
        }

        private void OnLoginFacebookSuccess()
        {
            PendingAction action = PendingAction.CreateNew("ConnectFacebook", DoConnectFacebook, null);
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", action);
        }

        private IEnumerator DoConnectFacebook()
        {
            bool finished = false;
            UnityEngine.Debug.Log(string.Format("After facebook login success, facebook id is {0}",
                MyFacebookManager.Instance.UserId));

            ConnectFacebookMessage connectFacebookMessage = new ConnectFacebookMessage(new ConnectFacebookMessage.RequestData()
            {
                UserId = ClientUserDataManager.Instance.UserData.UserId,
                FacebookId = MyFacebookManager.Instance.UserId,
                AccessToken = MyFacebookManager.Instance.AccessToken
            });
            HttpMessageManager.SendHttpMessage(connectFacebookMessage, (data) =>
                {
                    if (data.Result)
                    {
                        OnConnectToFacebookSuccess();
                    }
                    else
                    {
                        OnConnectToFacebookFailed(data.ErrorMessage);
                    }
                    finished = true;
                },
                (error, errorDetails)=> {
                    ScreenStack.Instance.PopupNoCloseButton("Network Error!", "OK", null, null, null);
                    MyFacebookManager.Instance.Logout();
                    finished = true;
                });

            while (!finished)
            {
                yield return null;
            }
        }

        private void OnConnectToFacebookSuccess()
        {
            _facebookSessionValid = true;
            ButtonFacebookText.text = LanguageManager.Instance.GetTextValue("UI.Common.Connected");
            ButtonAppInvite.VisuallyDisable(false);
        }

        private void OnConnectToFacebookFailed(string error)
        {
            ScreenStack.Instance.PopupNoCloseButton("Server reports error on connecting to facebook: " + error,
                "OK", null, null, null);
            MyFacebookManager.Instance.Logout();
        }

        private string GetStatusText(bool sessionValid, string accessToken)
        {
            if (!sessionValid)
            {
                return "Facebook is not connected";
            }
            return string.Format("Facebook is connected. Your access token is\n{0}", accessToken);
        }
        
        protected override void OnAfterFadein()
        {
        }

        private void OnSfxSwitched(bool isOn)
        {
            SFXPlayer.Instance.Switch(isOn);
        }

        private void OnMusicSwitched(bool isOn)
        {
            MusicTrackPlayer.Instance.Switch(isOn);
        }
    }
}
