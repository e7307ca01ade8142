/*
 * Runs an in-game debug panel that links Unity UI controls to local PlayerPrefs settings and to
 * server requests for the current user. Start fills the dropdowns, seeds the private fields and
 * registers every listener, so it must run before any button is used. Dropdown and input listeners
 * copy what the user picks into the private fields. Click handlers read those fields, check them,
 * send an HTTP message through HttpMessageManager and show a LoadingCircle tied to the returned
 * PendingAction. Response callbacks show a popup and write returned values into
 * ClientUserDataManager's UserData, some then firing a refresh event. Local-only actions read and
 * write the "UserIdPlayerPref" and "ShowFps" PlayerPrefs keys.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Audio;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.GamePlay.Configs;
using static Common.Assets.Scripts.Common.GlobalCommon;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    class InGameDebugPanel : MonoBehaviour
    {


        /// <summary>
        /// Main campaign race chosen in CampaignRaceSelector; it is the key into
        /// CampaignLevelConfigs during validation and is sent in the set-progress request.
        /// </summary>
        private CampaignRace _race;
        /// <summary>
        /// Starts as DailyMonday, which matches option 0 of the daily selector; Start overwrites it
        /// anyway when it invokes that selector's listener with index 0.
        /// </summary>
        private CampaignRace _dailyRace = CampaignRace.DailyMonday;
        /// <summary>
        /// Non-monster occupation names in the same order as the HeroOccupationSelector options, so
        /// a dropdown index maps straight back to a name.
        /// </summary>
        private List<string> _heroOccupations = new List<string>();
        /// <summary>
        /// One-based level order parsed from CampaignLevelOrderInput; validation accepts 1 through
        /// the race's configured level count.
        /// </summary>
        private int _levelOrder;
        private int _dailyLevelOrder;
        /// <summary>
        /// Null until Start invokes the occupation selector's listener; ValidateAwardHeroCardInputs
        /// rejects null or empty.
        /// </summary>
        private string _heroOccupation;
        /// <summary>
        /// Number of hero cards to request; it must be positive to pass validation.
        /// </summary>
        private int _heroCount;
        /// <summary>
        /// Stamina to add; it is both sent to the server and added locally when the response
        /// arrives.
        /// </summary>
        private int _refillStaminaCount;

        /// <summary>
        /// Label that shows the user id stored in PlayerPrefs, rewritten by SetStoredUserIdText
        /// after each change to that key.
        /// </summary>
        public TMP_Text CurrentUserIdTextBox;

        public Button ButtonCleanUnityCache;
        public Button ButtonClearUserData;

        /// <summary>
        /// These toggles only switch the music and SFX players on or off; Start reads their initial
        /// state from the players' current volumes.
        /// </summary>
        public Toggle MusicVolumeToggle;
        public Toggle SfxVolumeToggle;

        public TMP_Dropdown CampaignRaceSelector;
        public TMP_InputField CampaignLevelOrderInput;
        public Button ButtonSetCampaignProgress;

        public TMP_Dropdown DailyCampaignRaceSelector;
        public TMP_InputField DailyCampaignLevelOrderInput;
        public Button ButtonRejoinDailyCampaign;

        public TMP_Dropdown HeroOccupationSelector;
        public TMP_InputField HeroCardCountInput;
        public Button ButtonGetHeroCards;

        public TMP_InputField RefillStaminaInput;
        public Button ButtonRefillStamina;

        public Button ButtonGetSomeResources;
        public Button ButtonClearTutorialViewedHistory;

        public Toggle ShowFpsToggle;

        /// <summary>
        /// Free text holding the user id to store; OnButtonChangeLoginUserClicked parses it with
        /// int.Parse.
        /// </summary>
        public TMP_InputField ChangeLoginUserInputField;
        public Button ButtonChangeLoginUser;
        
        public Button ButtonResetUser;
        public Button ButtonResetToSuperAccount;


        /// <summary>
        /// Wires every control in a fixed pattern: seed the private field, fill the control,
        /// register the listener, then set up any invoke or text. Each input's text is set before
        /// its listener is added, so the seeding does not fire the listener, and the field is set
        /// by hand to match.
        /// </summary>
        private void Start()
        {
            SetStoredUserIdText();
            ButtonCleanUnityCache.onClick.AddListener(OnCleanUnityCacheClicked);
            ButtonClearUserData.onClick.AddListener(OnClearUserDataClicked);
            // The toggle shows on only when the volume is exactly 1f; any other volume, partial
            // ones included, shows as off.
            MusicVolumeToggle.isOn = MusicTrackPlayer.Instance.Volume == 1f;
            MusicVolumeToggle.onValueChanged.AddListener(delegate(bool isOn) { MusicTrackPlayer.Instance.Switch(isOn); });
            SfxVolumeToggle.isOn = SFXPlayer.Instance.OverallVolume == 1f;
            SfxVolumeToggle.onValueChanged.AddListener(delegate(bool isOn) { SFXPlayer.Instance.Switch(isOn); });

            _levelOrder = 1;
            // Clearing first leaves only CampaignRaceOptionData entries, because the listener
            // below casts the selected option to that type.
            CampaignRaceSelector.options.Clear();
            CampaignRaceSelector.AddOptions(new List<TMP_Dropdown.OptionData>()
            {
                new CampaignRaceOptionData(CampaignRace.Area1, "Area 1"),
                new CampaignRaceOptionData(CampaignRace.Area2, "Area 2"),
                new CampaignRaceOptionData(CampaignRace.Area3, "Area 3"),
                new CampaignRaceOptionData(CampaignRace.Area4, "Area 4"),
            });
            // Casting the option recovers the enum stored with its label, so the dropdown's text
            // never has to be mapped back to a race.
            CampaignRaceSelector.onValueChanged.AddListener((int value) => { _race = ((CampaignRaceOptionData)CampaignRaceSelector.options[value]).Race; });
            // Runs the listener once for index 0, so _race holds Area1 before the user touches the
            // dropdown.
            CampaignRaceSelector.onValueChanged.Invoke(0);
            // Two characters and integer content limit the entry to at most 99, which is still
            // checked against the real level count on click.
            CampaignLevelOrderInput.characterLimit = 2;
            CampaignLevelOrderInput.contentType = TMP_InputField.ContentType.IntegerNumber;
            CampaignLevelOrderInput.text = "1";
            // Each edit parses the whole text again, so _levelOrder always reflects the latest
            // value in the box.
            CampaignLevelOrderInput.onValueChanged.AddListener((string s) => { _levelOrder = int.Parse(s); });
            ButtonSetCampaignProgress.onClick.AddListener(OnSetCampaignProgressClicked);

            _dailyLevelOrder = 1;
            DailyCampaignRaceSelector.options.Clear();
            DailyCampaignRaceSelector.AddOptions(new List<TMP_Dropdown.OptionData>()
            {
                new CampaignRaceOptionData(CampaignRace.DailyMonday, "Monday"),
                new CampaignRaceOptionData(CampaignRace.DailyTuesday, "Tuesday"),
                new CampaignRaceOptionData(CampaignRace.DailyWednesday, "Wednesday"),
                new CampaignRaceOptionData(CampaignRace.DailyThursday, "Thursday"),
                new CampaignRaceOptionData(CampaignRace.DailyFriday, "Friday"),
                new CampaignRaceOptionData(CampaignRace.DailySaturday, "Saturday"),
                new CampaignRaceOptionData(CampaignRace.DailySunday, "Sunday"),
            });
            // Same cast pattern as the main selector, storing the chosen weekday race in
            // _dailyRace.
            DailyCampaignRaceSelector.onValueChanged.AddListener((int value) => { _dailyRace = ((CampaignRaceOptionData)DailyCampaignRaceSelector.options[value]).Race; });
            // Invoking index 0 makes _dailyRace DailyMonday, in step with the field's initial
            // value.
            DailyCampaignRaceSelector.onValueChanged.Invoke(0);
            DailyCampaignLevelOrderInput.characterLimit = 2;
            DailyCampaignLevelOrderInput.contentType = TMP_InputField.ContentType.IntegerNumber;
            DailyCampaignLevelOrderInput.text = "1";
            DailyCampaignLevelOrderInput.onValueChanged.AddListener((string s) => { _dailyLevelOrder = int.Parse(s); });
            ButtonRejoinDailyCampaign.onClick.AddListener(OnRejoinDailyCampaignClicked);
            

            // Keeps only occupations whose entry is not a monster and takes their keys, in the
            // map's enumeration order. The list feeds both the dropdown options and the index
            // lookup in the listener.
            _heroOccupations = HeroFactory.Instance.OccupationMap
                .Where(kvp => !kvp.Value.IsMonster)
                .Select(kvp => kvp.Key)
                .ToList();
            HeroOccupationSelector.options.Clear();
            HeroOccupationSelector.AddOptions(_heroOccupations);
            // The index is used directly on _heroOccupations, which relies on the options having
            // been added from that same list just above.
            HeroOccupationSelector.onValueChanged.AddListener((int value) => { _heroOccupation = _heroOccupations[value]; });
            // Selects the first occupation so _heroOccupation is set before any click.
            HeroOccupationSelector.onValueChanged.Invoke(0);

            _heroCount = 1;
            // A four-character limit allows up to 9999 cards in one request.
            HeroCardCountInput.characterLimit = 4;
            HeroCardCountInput.contentType = TMP_InputField.ContentType.IntegerNumber;
            HeroCardCountInput.text = "1";
            HeroCardCountInput.onValueChanged.AddListener((string s) => { _heroCount = int.Parse(s); });

            // The default of 20 is set on both the field and the text, so they agree before any
            // edit.
            _refillStaminaCount = 20;
            RefillStaminaInput.characterLimit = 2;
            RefillStaminaInput.contentType = TMP_InputField.ContentType.IntegerNumber;
            RefillStaminaInput.text = "20";
            RefillStaminaInput.onValueChanged.AddListener((string s) => { _refillStaminaCount = int.Parse(s); });

            ButtonGetHeroCards.onClick.AddListener(OnButtonGetHeroCardsClicked);
            ButtonRefillStamina.onClick.AddListener(OnButtonRefillStaminaClicked);

            ButtonGetSomeResources.onClick.AddListener(OnButtonGetSomeResourcesClicked);
            ButtonClearTutorialViewedHistory.onClick.AddListener(OnButtonClearTutorialViewedHistoryClicked);

            // The saved state is restored before the listener is attached, so setting isOn here
            // does not write PlayerPrefs again.
            ShowFpsToggle.isOn = GetIsShowFps();
            ShowFpsToggle.onValueChanged.AddListener(OnShowFpsToggleChanged);

            ButtonChangeLoginUser.onClick.AddListener(OnButtonChangeLoginUserClicked);

            ButtonResetUser.onClick.AddListener(OnButtonResetUserClicked);
            ButtonResetToSuperAccount.onClick.AddListener(OnButtonResetToSuperAccountClicked);
        }


        /// <summary>
        /// Validates the occupation and count, sends the award request, and shows a loading circle
        /// for it. Success goes to OnAwardHeroCardsFinished; transport errors go to OnNetworkError.
        /// </summary>
        private void OnButtonGetHeroCardsClicked()
        {
            string error;
            if (!ValidateAwardHeroCardInputs(out error))
            {
                // A failed check shows its message and sends nothing.
                ScreenStack.Instance.PopupNoCloseButton(error, "OK");
                return;
            }

            var userData = ClientUserDataManager.Instance.UserData;
            var request = new CheatAwardHeroCardMessage(new CheatAwardHeroCardMessage.RequestData
            {
                UserId = userData.UserId,
                HeroOccupationName = _heroOccupation,
                Count = _heroCount,
            });
            PendingAction pendingAction = HttpMessageManager.SendHttpMessage<CheatAwardHeroCardMessage.RequestData, CheatAwardHeroCardMessage.ResponseData>(
                                                        request, 
                                                        OnAwardHeroCardsFinished, 
                                                        OnNetworkError);

            // Every server action in this panel creates the circle the same way, from the
            // PendingAction the send returns.
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }


        /// <summary>
        /// Same flow as the hero card request, using the stamina amount and
        /// OnRefillStaminaFinished.
        /// </summary>
        private void OnButtonRefillStaminaClicked()
        {
            string error;
            if (!ValidateRefillStaminaInputs(out error))
            {
                ScreenStack.Instance.PopupNoCloseButton(error, "OK");
                return;
            }

            var userData = ClientUserDataManager.Instance.UserData;
            var request = new CheatRefillStaminaMessage(new CheatRefillStaminaMessage.RequestData
            {
                UserId = userData.UserId,
                RefillStamina = _refillStaminaCount,
            });
            PendingAction pendingAction = HttpMessageManager.SendHttpMessage<CheatRefillStaminaMessage.RequestData, CheatRefillStaminaMessage.ResponseData>(
                                                                                request,
                                                                                OnRefillStaminaFinished,
                                                                                OnNetworkError);

            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }


        /// <summary>
        /// Sends no inputs beyond the user id, so there is no validation step.
        /// </summary>
        private void OnButtonGetSomeResourcesClicked()
        {
            var userData = ClientUserDataManager.Instance.UserData;
            var request = new CheatGetSomeResourcesMessage(new CheatGetSomeResourcesMessage.RequestData
            {
                UserId = userData.UserId,
            });
            PendingAction pendingAction = HttpMessageManager.SendHttpMessage<CheatGetSomeResourcesMessage.RequestData, CheatGetSomeResourcesMessage.ResponseData>(request,
                (CheatGetSomeResourcesMessage.ResponseData response) =>
                {
                    if (response.Result)
                    {
                        ScreenStack.Instance.PopupNoCloseButton("Get resources successfully!", "OK");

                        // The local inventory values are replaced with the values in the response,
                        // not added to, so the client ends up matching what the server returned.
                        ClientUserDataManager.Instance.UserData.InventoryData.Gold = response.Gold;
                        ClientUserDataManager.Instance.UserData.InventoryData.Diamond = response.Diamond;
                        ClientUserDataManager.Instance.UserData.InventoryData.Mythril = response.Mythril;
                        ClientUserDataManager.Instance.UserData.InventoryData.ElementShardGold = response.ElementShardGold;
                        ClientUserDataManager.Instance.UserData.InventoryData.ElementShardWood = response.ElementShardWood;
                        ClientUserDataManager.Instance.UserData.InventoryData.ElementShardWater = response.ElementShardWater;
                        ClientUserDataManager.Instance.UserData.InventoryData.ElementShardFire = response.ElementShardFire;
                        ClientUserDataManager.Instance.UserData.InventoryData.ElementShardEarth = response.ElementShardEarth;

                        // Fired only after all eight fields are written, so listeners that react
                        // to it see a consistent inventory.
                        ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
                    }
                    else
                    {
                        // On a false result the local inventory stays as it was and the server's
                        // error text is shown.
                        ScreenStack.Instance.PopupNoCloseButton("Get resources failed! Error: " + response.ErrorMessage, "OK");
                    }
                });

            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);

        }

        /// <summary>
        /// Local only: clears the tutorial-viewed history and marks the startup screen as first
        /// time ever, with no server call.
        /// </summary>
        private void OnButtonClearTutorialViewedHistoryClicked()
        {
            TutorialManager.Instance.ResetTutorialViewedHistory();
            StartupScreen.SetFirstTimeEver(true);
        }


        private void OnShowFpsToggleChanged(bool isOn)
        {
            SetIsShowFps(isOn);
        }

        /// <summary>
        /// Stores the parsed id under the same key that ForceLoginWithNewUser and GetStoredUserId
        /// use. Save writes it to disk right away, then the label and popup show the new value.
        /// </summary>
        private void OnButtonChangeLoginUserClicked()
        {
            int userId = int.Parse(ChangeLoginUserInputField.text);
            PlayerPrefs.SetInt("UserIdPlayerPref", userId);
            PlayerPrefs.Save();
            SetStoredUserIdText();
            ScreenStack.Instance.PopupNoCloseButton(string.Format("Change login user id to {0} successfully.", userId), "OK");
        }

        /// <summary>
        /// Sends a reset with ResetToSuperAccount false. The callback only shows a popup asking for
        /// re-login and leaves the local UserData unchanged.
        /// </summary>
        private void OnButtonResetUserClicked()
        {
            var userData = ClientUserDataManager.Instance.UserData;
            var request = new ResetUserMessage(new ResetUserMessage.RequestData
            {
                UserId = userData.UserId,
                ResetToSuperAccount = false,
            });

            PendingAction pendingAction = HttpMessageManager.SendHttpMessage<ResetUserMessage.RequestData, ResetUserMessage.ResponseData>(request, 
                (ResetUserMessage.ResponseData response) =>
                {
                    if (response.Result)
                    {
                        ScreenStack.Instance.PopupNoCloseButton("Reset user successfully! Please re-login.", "OK");
                    }
                    else
                    {
                        ScreenStack.Instance.PopupNoCloseButton("Reset user failed! Error: " + response.ErrorMessage, "OK");
                    }
                });

            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }

        /// <summary>
        /// Identical to OnButtonResetUserClicked except that ResetToSuperAccount is true.
        /// </summary>
        private void OnButtonResetToSuperAccountClicked()
        {
            var userData = ClientUserDataManager.Instance.UserData;
            var request = new ResetUserMessage(new ResetUserMessage.RequestData
            {
                UserId = userData.UserId,
                ResetToSuperAccount = true,
            });

            PendingAction pendingAction = HttpMessageManager.SendHttpMessage<ResetUserMessage.RequestData, ResetUserMessage.ResponseData>(request,
                (ResetUserMessage.ResponseData response) =>
                {
                    if (response.Result)
                    {
                        ScreenStack.Instance.PopupNoCloseButton("Reset user successfully! Please re-login.", "OK");
                    }
                    else
                    {
                        ScreenStack.Instance.PopupNoCloseButton("Reset user failed! Error: " + response.ErrorMessage, "OK");
                    }
                });

            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }

        /// <summary>
        /// Checks run in order and the first failure wins. For example, a selected occupation with
        /// _heroCount 0 fails the second check with the positive-number message.
        /// </summary>
        private bool ValidateAwardHeroCardInputs(out string error)
        {
            if (string.IsNullOrEmpty(_heroOccupation))
            {
                // string.Format with no arguments returns the text unchanged.
                error = string.Format("Please select a hero occupation first!");
                return false;
            }

            if (_heroCount <= 0)
            {
                error = string.Format("Please input a positive number in the hero count text box!");
                return false;
            }

            error = string.Empty;
            return true;
        }


        /// <summary>
        /// Only positivity is checked; the two-character input limit already caps the amount at 99.
        /// </summary>
        private bool ValidateRefillStaminaInputs(out string error)
        {
            if (_refillStaminaCount <= 0)
            {
                error = "Please input a positive number in the input box!";
                return false;
            }

            error = string.Empty;
            return true;
        }



        /// <summary>
        /// On success, each returned reward applies itself to the local UserData through Reward,
        /// and one hero-data event then tells listeners to refresh.
        /// </summary>
        private void OnAwardHeroCardsFinished(CheatAwardHeroCardMessage.ResponseData response)
        {
            if (response.Result)
            {
                ScreenStack.Instance.PopupNoCloseButton("Get new hero cards successfully", "OK");
                response.Rewards.ForEach(r => r.Reward(ClientUserDataManager.Instance.UserData));
                ClientUserDataManager.Instance.FireUserHeroDataRefreshedEvent();
            }
            else
            {
                ScreenStack.Instance.PopupNoCloseButton("Get new hero cards failed! Error: " + response.ErrorMessage, "OK");
            }
        }


        /// <summary>
        /// The local add uses _refillStaminaCount as it stands when the response arrives, not any
        /// value from the response.
        /// </summary>
        private void OnRefillStaminaFinished(CheatRefillStaminaMessage.ResponseData response)
        {
            ScreenStack.Instance.PopupNoCloseButton("Refill stamina successfully", "OK");
            UserStaminaManager.Instance.AddStamina(_refillStaminaCount, true);
        }


        /// <summary>
        /// Checks the level order against the chosen race's config, then sends the request with
        /// only a success callback.
        /// </summary>
        private void OnSetCampaignProgressClicked()
        {
            string error;
            if (!ValidateCampaignProgressSetting(out error))
            {
                ScreenStack.Instance.PopupNoCloseButton(error, "OK");
                return;
            }

            var userData = ClientUserDataManager.Instance.UserData;
            var request = new SetUserCampaignProgressMessage(new SetUserCampaignProgressMessage.RequestData
            {
                UserId = userData.UserId,
                Race = _race,
                LevelOrder = _levelOrder,
            });
            PendingAction pendingAction = HttpMessageManager.SendHttpMessage<SetUserCampaignProgressMessage.RequestData, SetUserCampaignProgressMessage.ResponseData>(
                                                                                request,
                                                                                OnSetCampaignProgressFinished);

            // The loading circle is shown only when the request was actually sent, because a
            // failed check returns earlier.
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }

        /// <summary>
        /// Mirror of OnSetCampaignProgressClicked for the daily campaign, using _dailyRace,
        /// _dailyLevelOrder and the daily join message.
        /// </summary>
        private void OnRejoinDailyCampaignClicked()
        {
            string error;
            if (!ValidateDailyCampaignProgressSetting(out error))
            {
                ScreenStack.Instance.PopupNoCloseButton(error, "OK");
                return;
            }

            var userData = ClientUserDataManager.Instance.UserData;
            var request = new CheatJoinDailyCampaignMessage(new CheatJoinDailyCampaignMessage.RequestData
            {
                UserId = userData.UserId,
                Race = _dailyRace,
                LevelOrder = _dailyLevelOrder,
            });
            PendingAction pendingAction = HttpMessageManager.SendHttpMessage<CheatJoinDailyCampaignMessage.RequestData, CheatJoinDailyCampaignMessage.ResponseData>(
                                                                                request,
                                                                                OnJoinDailyCampaignFinished);

            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }

        /// <summary>
        /// The local campaign takes NewRace and NewLevelOrder from the response rather than the
        /// values that were sent.
        /// </summary>
        private void OnSetCampaignProgressFinished(SetUserCampaignProgressMessage.ResponseData response)
        {
            if (response.Result)
            {
                ScreenStack.Instance.PopupNoCloseButton("Set campaign progress successfully!", "OK");
                ClientUserDataManager.Instance.UserData.Campaign.Race = response.NewRace;
                ClientUserDataManager.Instance.UserData.Campaign.LevelOrder = response.NewLevelOrder;
            }
            else
            {
                ScreenStack.Instance.PopupNoCloseButton("Set campaign progress failed! Error: " + response.ErrorMessage, "OK");
            }
        }

        /// <summary>
        /// On success the whole DailyCampaign object is replaced with the one the server returned.
        /// </summary>
        private void OnJoinDailyCampaignFinished(CheatJoinDailyCampaignMessage.ResponseData response)
        {
            if (response.Result)
            {
                ScreenStack.Instance.PopupNoCloseButton("Join daily campaign successfully!", "OK");
                ClientUserDataManager.Instance.UserData.DailyCampaign = response.DailyCampaignData;
            }
            else
            {
                ScreenStack.Instance.PopupNoCloseButton("Join daily campaign failed! Error: " + response.ErrorMessage, "OK");
            }
        }

        /// <summary>
        /// The level count is the number of configs for _race. With 10 configs, orders 1 to 10
        /// pass, while 0 or 11 fail with "The level order needs to be within the range [1, 10]".
        /// </summary>
        private bool ValidateCampaignProgressSetting(out string error)
        {
            int totalLevelCount = GamePlayConfigManager.Instance.CampaignLevelConfigs[_race].Count;
            if (_levelOrder >= 1 && _levelOrder <= totalLevelCount)
            {
                error = string.Empty;
                return true;
            }
            else
            {
                error = string.Format("The level order needs to be within the range [{0}, {1}]", 1, totalLevelCount);
                return false;
            }
        }

        /// <summary>
        /// Same range check as the main campaign, but keyed by _dailyRace and using the daily
        /// message.
        /// </summary>
        private bool ValidateDailyCampaignProgressSetting(out string error)
        {
            int totalLevelCount = GamePlayConfigManager.Instance.CampaignLevelConfigs[_dailyRace].Count;
            if (_dailyLevelOrder >= 1 && _dailyLevelOrder <= totalLevelCount)
            {
                error = string.Empty;
                return true;
            }
            else
            {
                error = string.Format("The daily level order needs to be within the range [{0}, {1}]", 1, totalLevelCount);
                return false;
            }
        }

        /// <summary>
        /// Local only: stores the -1 marker so the next login starts fresh, then updates the label
        /// to say so.
        /// </summary>
        private void OnClearUserDataClicked()
        {
            ForceLoginWithNewUser();
            SetStoredUserIdText();
            ScreenStack.Instance.PopupNoCloseButton("Client user data cleared! The next login will create a new user.", "OK");
        }

        private void OnCleanUnityCacheClicked()
        {
            // Caching.CleanCache empties Unity's downloaded-content cache; the popup asks for a
            // restart afterwards.
            Caching.CleanCache();
            ScreenStack.Instance.PopupNoCloseButton("Unity Cache Cleaned! Please restart the game!", "OK");
        }

        /// <summary>
        /// -1 is the marker that SetStoredUserIdText reads as "no stored user id".
        /// </summary>
        private static void ForceLoginWithNewUser()
        {
            PlayerPrefs.SetInt("UserIdPlayerPref", -1);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// A missing key also returns -1, so a cleared id and a never-set id look the same to
        /// callers.
        /// </summary>
        private static int GetStoredUserId()
        {
            return PlayerPrefs.GetInt("UserIdPlayerPref", -1);
        }

        /// <summary>
        /// Chooses between the two label texts based on whether the stored id equals the -1 marker.
        /// </summary>
        private void SetStoredUserIdText()
        {
            int userId = GetStoredUserId();
            if (userId == -1)
            {
                CurrentUserIdTextBox.text = "No stored user id, the next login will create a new user.";
            }
            else
            {
                CurrentUserIdTextBox.text = "Stored user id: " + userId;
            }
        }

        /// <summary>
        /// Both error strings are ignored; the user sees only a generic network error popup.
        /// </summary>
        private void OnNetworkError(string error, string errorDetails)
        {
            ScreenStack.Instance.PopupNoCloseButton("Network Error!", "OK");
        }


        /// <summary>
        /// Public and static so it can be read without a panel instance. The flag is stored as an
        /// int, and any nonzero value reads as true, with a default of 0 (off).
        /// </summary>
        public static bool GetIsShowFps()
        {
            return PlayerPrefs.GetInt("ShowFps", 0) != 0;
        }

        /// <summary>
        /// Applies the setting to PlayerStatsManager for the running session, then saves it as 1 or
        /// 0 so GetIsShowFps returns it later.
        /// </summary>
        private void SetIsShowFps(bool showFps)
        {
            PlayerStatsManager.Instance.SetShowFps(showFps);
            PlayerPrefs.SetInt("ShowFps", showFps ? 1 : 0);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Dropdown option that carries its CampaignRace next to its label, so the selector
        /// listeners can get the enum back by casting the selected option.
        /// </summary>
        private class CampaignRaceOptionData : TMP_Dropdown.OptionData
        {
            public CampaignRaceOptionData(CampaignRace race, string text) : base(text)
            {
                Race = race;
            }

            public CampaignRace Race { get; set; }
        }
    }
}
