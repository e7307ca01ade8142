/*
 * Shows the campaign map as a vertical scroll view holding one area prefab at a time. The player
 * moves between areas by dragging past either end of the map, through the switch-area screen, or
 * by entering and leaving the daily rift. Start picks the first area from static flags that
 * outlive the panel, then every area change runs through the SwitchToArea coroutine, which
 * replaces the map prefab and sets the scroll position. Animated changes wait until
 * AreaTransitionStarted and then AreaTransitionFinished are called from outside, and _inTransition
 * keeps Update from starting a new switch during a change. Update also refreshes the daily rift
 * countdown once per second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using CampaignRace = Common.Assets.Scripts.Common.GlobalCommon.CampaignRace;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    public class CampaignPanel : SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen.SubPanel
    {
        /// <summary>
        /// Start appends these after UseLevelScene to build _scenes, so scene N here becomes index
        /// N + 1 there.
        /// </summary>
        public List<string> AvailableGamePlayScenes = new List<string>();

        /// <summary>
        /// These fields are static, so they keep their values after this panel is destroyed; Start
        /// reads them to choose the first area and how to scroll it.
        /// </summary>
        public static bool PlayedOldLevel;
        public static CampaignRace PlayedRace;
        public static bool InDailyCampaign;

        /// <summary>
        /// Level order looked up in the requested area when the start position is
        /// PreviouslyPlayedLevel.
        /// </summary>
        public static int PlayedLevelOrder = 1;

        public static string SceneName = "Use Level Scene";

        /// <summary>
        /// Index 0 is always UseLevelScene, followed by AvailableGamePlayScenes in order.
        /// </summary>
        private List<string> _scenes = new List<string>();

        public const string UseLevelScene = "Use Level Scene";

        public ScrollRectEx ScrollableMap;

        public TMP_Text AreaNameText;

        public Button DailyCampaignEntry;
        public TMP_Text DailyCampaignEntryText;
        public TMP_Text DailyCampaignCoundDown;

        public Button ButtonSwitchArea;

        public Button ButtonDailyRewards;

        public Animator AreaTransitionAnimator;

        private CampaignRace _currentDisplayedArea;
        /// <summary>
        /// Set to the area shown before each switch; quitting the daily rift returns to it.
        /// </summary>
        private CampaignRace _previousDisplayedArea;

        /// <summary>
        /// The normalized position leaves 0..1 only when the content is dragged past its ends, so
        /// these values need an overscroll of 15% of the scroll range before the area changes.
        /// </summary>
        private const float ToNextAreaScrollThreshold = 1.15f;
        private const float ToPreviousAreaScrollThreshold = -0.15f;

        /// <summary>
        /// Update ignores the scroll position while this is true; SwitchToArea clears it when it
        /// ends.
        /// </summary>
        private bool _inTransition;
        private bool _areaTransitionStarted;
        private bool _areaTransitionFinished;
        /// <summary>
        /// Seconds counted toward the next countdown refresh in Update.
        /// </summary>
        private float _timeInterval;

        /// <summary>
        /// Always animated, because instant is false.
        /// </summary>
        public void SwitchToArea(CampaignRace area, StartUpPosition startupPosition)
        {
            StartCoroutine(SwitchToArea(area, false, startupPosition));
        }

        private IEnumerator Start()
        {
            _scenes.Add(UseLevelScene);
            _scenes.AddRange(AvailableGamePlayScenes);

            SetDailyCampaign(ClientUserDataManager.Instance.UserData);

            DailyCampaignEntry.onClick.AddListener(OnDailyCampaignEntryClicked);

            ButtonSwitchArea.onClick.AddListener(OnSwitchAreaClicked);
            ButtonSwitchArea.gameObject.SetActive(!InDailyCampaign &&
                                                  ClientUserDataManager.Instance.UserData.Campaign.Race !=
                                                  CampaignRace.Area1);

            ButtonDailyRewards.onClick.AddListener(OnDailyRewardsClicked);

            // Set before the first map exists so Update cannot react to the scroll position of an
            // empty view.
            _inTransition = true;
            AreaNameText.text = string.Empty;

            if (InDailyCampaign)
            {
                // Sets the campaign area, capped at Area4, as the current area, so SwitchToArea
                // stores it in _previousDisplayedArea and quitting the rift returns there.
                _currentDisplayedArea = ClientUserDataManager.Instance.UserData.Campaign.Race <= CampaignRace.Area4
                    ? ClientUserDataManager.Instance.UserData.Campaign.Race
                    : CampaignRace.Area4;
                yield return StartCoroutine(SwitchToArea(ClientUserDataManager.Instance.UserData.DailyCampaign.Race,
                    true, StartUpPosition.Bottom));
            }
            else if (PlayedOldLevel)
            {
                // After a replayed level, the map reopens on that level's area and centres on
                // PlayedLevelOrder.
                yield return StartCoroutine(SwitchToArea(PlayedRace, true,
                    StartUpPosition.PreviouslyPlayedLevel));
            }
            else
            {
                // Players beyond Area4 are shown Area4 here, since Area5 has no map of its own.
                var targetArea = ClientUserDataManager.Instance.UserData.Campaign.Race <= CampaignRace.Area4
                    ? ClientUserDataManager.Instance.UserData.Campaign.Race
                    : CampaignRace.Area4;
                yield return StartCoroutine(SwitchToArea(targetArea, true, StartUpPosition.CurrentLevel));
            }
        }

        private void OnSwitchAreaClicked()
        {
            // The switch screen opens on the area shown now.
            StartCoroutine(ScreenStack.Instance.PushScreenNew<SwitchCampaignAreaScreen>("Screens/SwitchCampaignAreaScreen/Screen", s =>
            {
                s.StarUpArea = _currentDisplayedArea;
                s.Screen.BlackOverlay.SetAlpha(0.9f);
            }, ScreenFade.FadeinTypes.None, true, false, false));
        }

        private void OnDailyRewardsClicked()
        {
            StartCoroutine(ScreenStack.Instance.PushScreenNew<DailyBonusScreen>("Screens/DailyBonusScreen/Screen", screen =>
            {
                screen.Setup(ClientUserDataManager.Instance.UserData.ConsequtiveLoginDayCount, new List<ClientRewardBase>());
            }, ScreenFade.FadeinTypes.ClassicPopup, true, true, false));
        }

        private IEnumerator SwitchToArea(CampaignRace area, bool instant, StartUpPosition startupPosition)
        {
            // Resets both flags so a true value left by an earlier switch cannot skip the waits
            // below.
            _areaTransitionStarted = false;
            _areaTransitionFinished = false;
            ScrollableMap.StopMovement();

            if (!instant)
            {
                // The old map is kept until AreaTransitionStarted is called, because the loop
                // yields each frame until then.
                AreaTransitionAnimator.SetTrigger("StartTransition");

                while (!_areaTransitionStarted)
                {
                    yield return null;
                }
            }

            _previousDisplayedArea = _currentDisplayedArea;
            _currentDisplayedArea = area;
            // Enum values of 100 or more are taken as the daily area. They get the fixed name
            // "Daily Rift", and lower values get the localized text of their EnumDescription.
            AreaNameText.text = (int)_currentDisplayedArea < 100
                ? (SmartLocalization.LanguageManager.Instance.GetTextValue(
                    _currentDisplayedArea.GetAttributeOfType<GlobalCommon.EnumDescription>().Description))
                : "Daily Rift";
            if (ScrollableMap.content.transform.childCount > 0)
            {
                ScrollableMap.content.gameObject.DestroyAllChildren();
            }

            // For example, Area2 loads "Screens/MainScreen/Controls/CampaignArea2", and any value
            // of 100 or more loads CampaignDailyArea.
            var prefabName = (int) area < 100 ? string.Format("Campaign{0}", area) : "CampaignDailyArea";
            var newArea = ResourceManager.InstantiateRectTransformPrefab("Menu",
                string.Format("Screens/MainScreen/Controls/{0}", prefabName),
                ScrollableMap.content.gameObject, Vector2.zero);
            
            newArea.transform.SetAsLastSibling();

            // The daily prefab is shared, so its anchors are given the actual daily race, which
            // makes area-based anchor lookups match.
            if ((int) area >= 100)
            {
                var levelAnchors = newArea.GetComponentsInChildren<CampaignLevelAnchor>().ToList();
                foreach (var levelAnchor in levelAnchors)
                {
                    levelAnchor.Area = area;
                }
            }
            
            // Each particle renderer is moved to the sorting layer of the enclosing Screen.
            var backgroundParticles = newArea.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < backgroundParticles.Length; i++)
            {
                var system = backgroundParticles[i];
                system.GetComponent<Renderer>().sortingLayerName = GetComponentInParent<global::Scripts.Client.UI.BasicControls.Screen>().SortingLayerName;
            }

            // The scroll position is set and anchors are searched only one frame after the new map
            // is created.
            yield return null;

            switch (startupPosition)
            {
                case StartUpPosition.Bottom:
                    ScrollableMap.verticalNormalizedPosition = 0;
                    ScrollableMap.vertical = true;
                    break;
                case StartUpPosition.Top:
                    ScrollableMap.verticalNormalizedPosition = 1;
                    ScrollableMap.vertical = true;
                    break;
                // A player in Area5 is centred on level 20 of Area4, because Start and the else
                // branch show Area4 in place of Area5.
                case StartUpPosition.CurrentLevel:
                    int levelOrder;
                    if (ClientUserDataManager.Instance.UserData.Campaign.Race == CampaignRace.Area5)
                    {
                        area = CampaignRace.Area4;
                        levelOrder = 20;
                    }
                    else
                    {
                        levelOrder = ClientUserDataManager.Instance.UserData.Campaign.LevelOrder;
                    }

                    // First throws if no anchor in the view has this area and level order.
                    var level = this.GetComponentsInChildren<CampaignLevelAnchor>().ToList()
                        .First(item => item.Area == area && item.LevelOrder == levelOrder);

                    var viewportHeight = ScrollableMap.viewport.GetComponent<RectTransform>().rect.height;
                    var contentHeight = newArea.GetComponent<RectTransform>().rect.height;
                    var levelPosition = level.GetComponent<RectTransform>().anchoredPosition.y;
                    // Centres the level in the viewport. Example: viewport 1000, content 3000,
                    // level at y 1500 gives (1500 - 500) / 2000 = 0.5; levels near either end give
                    // values outside 0..1, which the clamp brings back to an end.
                    var value = (levelPosition - (viewportHeight / 2f)) / (contentHeight - viewportHeight);
                    value = Mathf.Clamp01(value);
                    ScrollableMap.verticalNormalizedPosition = value;
                    ScrollableMap.vertical = true;
                    break;
                // Uses the same centring formula as CurrentLevel, but with PlayedLevelOrder in the
                // requested area.
                case StartUpPosition.PreviouslyPlayedLevel:
                    var playedLevel = this.GetComponentsInChildren<CampaignLevelAnchor>().ToList().First(item =>
                        item.Area == area && item.LevelOrder == PlayedLevelOrder);

                    var playedLevelViewportHeight =
                        ScrollableMap.viewport.GetComponent<RectTransform>().rect.height;
                    var playedLevelContentHeight = newArea.GetComponent<RectTransform>().rect.height;
                    var playedLevelPosition = playedLevel.GetComponent<RectTransform>().anchoredPosition.y;
                    var viewportValue = (playedLevelPosition - (playedLevelViewportHeight / 2f)) /
                                        (playedLevelContentHeight - playedLevelViewportHeight);
                    viewportValue = Mathf.Clamp01(viewportValue);
                    ScrollableMap.verticalNormalizedPosition = viewportValue;
                    ScrollableMap.vertical = true;
                    break;
                default:
                    // Not reached for the four defined values.
                    throw new ArgumentOutOfRangeException("startupPosition");
            }

            // The end trigger fires only after the new map is placed, and the loop yields each
            // frame until AreaTransitionFinished is called.
            if (!instant)
            {
                SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "PopUpOpen");
                AreaTransitionAnimator.SetTrigger("EndTransition");

                while (!_areaTransitionFinished)
                {
                    yield return null;
                }
            }

            // From here on Update checks for overscroll again.
            _inTransition = false;
        }

        /// <summary>
        /// Public so the transition can release the wait in SwitchToArea; a call with no switch
        /// running is cleared by the next switch.
        /// </summary>
        public void AreaTransitionStarted()
        {
            _areaTransitionStarted = true;
        }

        public void AreaTransitionFinished()
        {
            _areaTransitionFinished = true;
        }

        /// <summary>
        /// Index 0 selects UseLevelScene, and an index past the list throws.
        /// </summary>
        private void OnSceneSelected(int sceneIndex)
        {
            SceneName = _scenes[sceneIndex];
        }

        public override void GettingFocus()
        {
        }

        public override void LostFocus()
        {
        }

        private void Update()
        {
            if (_inTransition)
            {
                return;
            }

            // Only outside the rift. Example: showing Area2 while the campaign has reached Area3,
            // a drag to 1.2 starts an animated switch to Area3 at its bottom.
            if (ScrollableMap.verticalNormalizedPosition >= ToNextAreaScrollThreshold && !InDailyCampaign)
            {
                const CampaignRace finalRace = CampaignRace.Area4;
                if (_currentDisplayedArea == finalRace)
                {
                    return;
                }

                // Stops at the area the player has reached, so unreached areas are never shown.
                if (_currentDisplayedArea == ClientUserDataManager.Instance.UserData.Campaign.Race)
                {
                    return;
                }

                UnityEngine.Debug.Log("Go to next area and vertical position is " + ScrollableMap.verticalNormalizedPosition);
                // Vertical scrolling is turned off and the flag is set so the switch starts only
                // once while the content is still past the threshold.
                ScrollableMap.vertical = false;
                _inTransition = true;
                StartCoroutine(SwitchToArea(_currentDisplayedArea + 1, false, StartUpPosition.Bottom));
            }
            else if (ScrollableMap.verticalNormalizedPosition <= ToPreviousAreaScrollThreshold && !InDailyCampaign)
            {
                // The smallest defined CampaignRace value, found by reading every enum value.
                var initialRace = Enum.GetValues(typeof(CampaignRace)).Cast<CampaignRace>().Min();
                if (_currentDisplayedArea == initialRace)
                {
                    return;
                }

                UnityEngine.Debug.Log("Go to previous area and vertical position is " + ScrollableMap.verticalNormalizedPosition);
                ScrollableMap.vertical = false;
                _inTransition = true;
                StartCoroutine(SwitchToArea(_currentDisplayedArea - 1, false, StartUpPosition.Top));
            }

            // Frames that return early above skip this count.
            _timeInterval += Time.deltaTime;
            if (_timeInterval >= 1f)
            {
                _timeInterval = 0;
                SetDailyCampaign(ClientUserDataManager.Instance.UserData);
            }
        }

        private void SetDailyCampaign(UserData userData)
        {
            DailyCampaignEntryText.text = InDailyCampaign ? "Quit Rift" : "Daily Rift";

            // A finished rift hides only the countdown and leaves the entry button as it is.
            if (userData.DailyCampaign.Finished)
            {
                DailyCampaignCoundDown.gameObject.SetActive(false);
            }
            else if (userData.DailyCampaign.CountDown == TimeSpan.Zero)
            {
                DailyCampaignEntry.gameObject.SetActive(InDailyCampaign);
                DailyCampaignCoundDown.gameObject.SetActive(false);
            }
            else
            {
                DailyCampaignCoundDown.gameObject.SetActive(true);

                // Example: 1 h 5 min 9 s shows "End in 01:05:09"; TimeSpan.Hours holds 0 to 23, so
                // whole days are not shown.
                DailyCampaignCoundDown.text = string.Format("End in {0:D2}:{1:D2}:{2:D2}",
                    userData.DailyCampaign.CountDown.Hours, userData.DailyCampaign.CountDown.Minutes,
                    userData.DailyCampaign.CountDown.Seconds);
            }
        }

        public void OnDailyCampaignEntryClicked()
        {
            if (!InDailyCampaign)
            {
                // A finished rift shows a popup and never opens the info screen.
                if (ClientUserDataManager.Instance.UserData.DailyCampaign.Finished)
                {
                    ScreenStack.Instance.PopupNoCloseButton(
                        "You have finished all levels in the daily rift. Please try tomorrow.", "OK", null, null, null);
                    return;
                }

                // The rift is entered only when the info screen calls OnEnterDailyCampaign.
                StartCoroutine(ScreenStack.Instance.PushScreenNew<DailyCampaignInfoScreen>(
                    "Screens/DailyCampaignInfoScreen/Screen", screen => { screen.OnEnterClicked = OnEnterDailyCampaign; },
                    ScreenFade.FadeinTypes.ClassicPopup, true, false, false));
            }
            else
            {
                // Cleared before the switch so the overscroll checks in Update work again once the
                // switch ends.
                InDailyCampaign = false;
                DailyCampaignEntryText.text = "Daily Rift";

                // Returns to the area stored when the rift was entered, starting at the bottom of
                // its map.
                StartCoroutine(SwitchToArea(_previousDisplayedArea, false, StartUpPosition.Bottom));
                // Shown again unless the campaign is still in Area1.
                ButtonSwitchArea.gameObject.SetActive(
                    ClientUserDataManager.Instance.UserData.Campaign.Race != CampaignRace.Area1);
            }
        }

        private void OnEnterDailyCampaign()
        {
            InDailyCampaign = true;
            DailyCampaignEntryText.text = "Quit Rift";
            // The current area becomes _previousDisplayedArea here, which is where quitting
            // returns.
            StartCoroutine(SwitchToArea(ClientUserDataManager.Instance.UserData.DailyCampaign.Race, false,
                StartUpPosition.Bottom));
            ButtonSwitchArea.gameObject.SetActive(false);
        }

        public enum StartUpPosition
        {
            Bottom,
            Top,
            CurrentLevel,
            PreviouslyPlayedLevel
        }
    }
}
