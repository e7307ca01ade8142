/*
 * Shows a popup with one hero's card, level and experience bar, five attribute rows and one panel
 * per ability slot, and lets the player level up, raise the tier or upgrade abilities of an owned
 * hero. Start builds the view from public fields that the opener must set first: HeroData, Buffs,
 * IsInFrontRow and the flags. Each server-confirmed upgrade replaces HeroData with the returned
 * hero, updates the shared user data and inventory, fires the refresh events, and rebuilds the
 * card, attributes, abilities and buttons from the new data. Level-up and tier-up go through child
 * popups pushed on the ScreenStack, which call back here on success. The experience bar is set
 * instantly or animated by PendingAction coroutines that wrap around when a level boundary is
 * crossed, and the gameplay action progress queue stays hidden while the popup is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.GamePlay.Configs;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Common.Assets.Scripts.Common;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.Client.UI.Screens
{
    /// <summary>
    /// Popup to display the details of a hero, including their attribute values and abilities.
    /// </summary>
    [ScreenLogic.AssetBundle("UICommon")]
    public class HeroDetailsPopup : ScreenLogic
    {
        /// <summary>
        /// Level cap checked in OnUpgradeClicked; at or above it the level-up popup is not opened
        /// and a message is shown instead.
        /// </summary>
        private const int MaxAllowedHeroLevel = 18;

        /// <summary>
        /// Wired only in debug builds; Start hides it in other builds.
        /// </summary>
        public Button ButtonSellHero;
        /// <summary>
        /// Debug-only like ButtonSellHero; sends a quick level-up request for the shown hero.
        /// </summary>
        public Button ButtonQuickLevelUp;
        /// <summary>
        /// Set by OnAfterFadein; until then OnCloseButtonClicked ignores clicks, so the popup
        /// cannot be removed while still fading in.
        /// </summary>
        private bool _afterFadein;
        /// <summary>
        /// Set once the close fade starts, so repeated Close clicks cannot ask the ScreenStack to
        /// remove this screen twice.
        /// </summary>
        private bool _fadeingOut;

        /// <summary>
        /// Anchor that will be used to create the hero card when it's not clickable, so the card's
        /// tooltip won't pop up on mouse over.
        /// </summary>
        public GameObject HeroCardAnchor;
        /// <summary>
        /// Clicking the portrait shows the occupation's background text as a tooltip, when it has
        /// any.
        /// </summary>
        public Button HeroPortraitTouchArea;
        public Button FullScreenTouchArea;
        public Image HeroTierPanel;
        public TMP_Text OccupationName;
        public TMP_Text TierText;
        public TMP_Text HeroTypeText;
        public Button ButtonClose;
        public TMP_Text LevelText;
        public TMP_Text ExpText;
        /// <summary>
        /// Filled as a 0..1 fraction of the way from the current level to the next; see
        /// SetExpBarAndLevelText.
        /// </summary>
        public ProgressBar ExpBar;
        /// <summary>
        /// Only made interactable when the experience already reaches a higher level than the
        /// stored level and the popup is not opened from gameplay.
        /// </summary>
        public MyButton LevelUpButton;
        /// <summary>
        /// Enabled only when the tier is neither Tier0 nor Legendary and the level has reached the
        /// tier-up level for the current tier.
        /// </summary>
        public MyButton UpgradeTierButton;
        public GameObject AttributesPanel;
        public HeroAttributeItem HeroAttributeItemPrefab;
        public HeroAbilityPanel AbilityPanelPrefab;
        public GameObject AbilityPanelParent;
        /// <summary>
        /// Shown only when Undiscovered is true and HideUndiscoveredOverlay is false.
        /// </summary>
        public GameObject UndiscoveredBanner;
        public TMP_Text UndiscoveredText;
        /// <summary>
        /// Shown whenever Undiscovered is true, regardless of HideUndiscoveredOverlay.
        /// </summary>
        public GameObject UndiscoveredOverlay;

        /// <summary>
        /// Hero shown by the popup; it must be non-null before Start, and each successful upgrade
        /// replaces it with the hero returned by the server.
        /// </summary>
        [HideInInspector]
        public HeroData HeroData;

        /// <summary>
        /// Buffs passed to every attribute row and ability panel, both when they are first built
        /// and when they are refreshed.
        /// </summary>
        [HideInInspector]
        public List<UnitBuff> Buffs = new List<UnitBuff>();

        [HideInInspector]
        public bool IsInFrontRow;

        [HideInInspector]
        public bool DisplayAbilityUpgrade;

        /// <summary>
        /// When true, the level and tier buttons are hidden, and any enable path sets interactable
        /// to false.
        /// </summary>
        [HideInInspector]
        public bool InGamePlay;

        // True if the hero hasn't been discovered yet
        [HideInInspector]
        public bool Undiscovered;

        /// <summary>
        /// Despite its name, this only hides UndiscoveredBanner; UndiscoveredOverlay still follows
        /// Undiscovered alone.
        /// </summary>
        [HideInInspector]
        public bool HideUndiscoveredOverlay;

        /// <summary>
        /// Experience passed to the last SetExpBarAndLevelText call; the next animated call
        /// compares against it to pick the bar's direction. It starts at 0.
        /// </summary>
        private int _previousExp;
        /// <summary>
        /// Bar fraction moved per second; at 2 a full bar from 0 to 1 takes half a second.
        /// </summary>
        private const float ExpBarSpeed = 2f;

        /// <summary>
        /// Running bar animation, if any; it is stopped before a new one starts and cleared by its
        /// completion callback.
        /// </summary>
        private PendingAction _expBarAnimation;
        /// <summary>
        /// One panel per ability slot, in slot order, so an ability index from a callback maps
        /// straight to its panel.
        /// </summary>
        private readonly List<HeroAbilityPanel> _abilityPanels = new List<HeroAbilityPanel>();

        /// <summary>
        /// Attribute rows created once in SetupHeroAttributeItems and later reused by
        /// RefreshAttributeItems and ShowAttributeValueDifference.
        /// </summary>
        private HeroAttributeItem _majorAttack;
        private HeroAttributeItem _secondaryAttack;
        private HeroAttributeItem _health;
        private HeroAttributeItem _speed;
        private HeroAttributeItem _critcalChance;

        /// <summary>
        /// Unity calls this before the first frame, after the opener has filled the public fields,
        /// so the whole view is built from them here.
        /// </summary>
        private void Start()
        {
            Screen.SetAnimationSpeed(3f);

            LevelUpButton.onClick.AddListener(OnUpgradeClicked);
            UpgradeTierButton.onClick.AddListener(OnUpgradeTierClicked);
            HeroPortraitTouchArea.onClick.AddListener(OnHeroPortraitClicked);

            // The sell and quick level-up buttons get listeners only in debug builds; in other
            // builds they are hidden.
            if (Debug.isDebugBuild)
            {
                ButtonQuickLevelUp.onClick.AddListener(OnQuickLevelUpClicked);
                ButtonSellHero.onClick.AddListener(OnSellHeroClicked);
            }
            else
            {
                ButtonQuickLevelUp.gameObject.SetActive(false);
                ButtonSellHero.gameObject.SetActive(false);
            }

            ButtonClose.onClick.AddListener(OnCloseButtonClicked);
            _afterFadein = false;
            _fadeingOut = false;

            // Must run before the undiscovered handling below, because it creates the attribute
            // rows, card and ability panels that the rest of the popup uses.
            VisualInit(HeroData, Buffs, IsInFrontRow);
            // Gameplay views and undiscovered heroes only show details, so both upgrade buttons
            // are hidden even if VisualInit enabled the tier button.
            if (InGamePlay || Undiscovered)
            {
                LevelUpButton.gameObject.SetActive(false);
                UpgradeTierButton.gameObject.SetActive(false);
            }

            UndiscoveredBanner.SetActive(Undiscovered && !HideUndiscoveredOverlay);
            UndiscoveredOverlay.SetActive(Undiscovered);
            if (Undiscovered)
            {
                // Looks up the occupation by name; a name missing from OccupationMap would throw
                // here.
                var occupation = HeroFactory.Instance.OccupationMap[HeroData.OccupationName];
                var dropArea = occupation.DropArea;
                // Area1 gets a fixed text; any other area is written using the enum's own name.
                UndiscoveredText.text = (dropArea == CampaignRace.Area1)
                    ? "Can be found in Area1"
                    : string.Format("Can be found after reaching {0}", dropArea);
            }

            // Hidden here and shown again in OnAfterFadeout; outside gameplay there is no context,
            // so both steps are skipped.
            if (GamePlayContext.Instance != null)
            {
                GamePlayContext.Instance.ActionProgressQueue.Hide();
            }
        }

        /// <summary>
        /// Debug-only sale of the shown hero; the hero id exists only on UserHeroData, so other
        /// hero data is ignored.
        /// </summary>
        private void OnSellHeroClicked()
        {
            if (!(HeroData is UserHeroData))
            {
                return;
            }

            var userData = ClientUserDataManager.Instance.UserData;
            var request = new SellHeroCardMessage(new SellHeroCardMessage.RequestData
            {
                UserId = userData.UserId,
                HeroId = (HeroData as UserHeroData).HeroId
            });
            // The callback reads HeroData again when the response arrives, so it uses whatever
            // hero the popup holds at that moment.
            HttpMessageManager.SendHttpMessage(request,
                response =>
                {
                    if (response.Result)
                    {
                        OnSellHeroSuccess(response, (HeroData as UserHeroData).HeroId);
                    }
                    else
                    {
                        OnSellHeroFailed(response.ErrorMessage);
                    }
                });
        }

        /// <summary>
        /// Applies the server's gold total and removes the hero locally, fires both refresh events
        /// so other views update, then closes the popup at once with no fade, since the hero no
        /// longer exists.
        /// </summary>
        private void OnSellHeroSuccess(SellHeroCardMessage.ResponseData response, long soldHeroId)
        {
            var inventoryData = ClientUserDataManager.Instance.UserData.InventoryData;
            inventoryData.Gold = response.Gold;
            ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();

            ClientUserDataManager.Instance.UserData.DeleteHero(soldHeroId);
            ClientUserDataManager.Instance.FireUserHeroDataRefreshedEvent();

            ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
        }

        private void OnSellHeroFailed(string errorMessage)
        {
            ScreenStack.Instance.PopupNoCloseButton(errorMessage, "OK");
        }

        /// <summary>
        /// Debug-only request that levels the hero on the server; as with selling, only
        /// UserHeroData carries the needed HeroId.
        /// </summary>
        private void OnQuickLevelUpClicked()
        {
            if (!(HeroData is UserHeroData))
            {
                return;
            }

            var userData = ClientUserDataManager.Instance.UserData;
            var request = new CheatHeroQuickLevelUpMessage(new CheatHeroQuickLevelUpMessage.RequestData
            {
                UserId = userData.UserId,
                HeroId = (HeroData as UserHeroData).HeroId
            });
            HttpMessageManager.SendHttpMessage(request,
                response =>
                {
                    if (response.Result)
                    {
                        OnHeroQuickLevelUpSuccess(response, (HeroData as UserHeroData).HeroId);
                    }
                    else
                    {
                        OnHeroQuickLevelUpFailed(response.ErrorMessage);
                    }
                });
        }

        /// <summary>
        /// The second parameter is not read; the upgraded hero in the response replaces both the
        /// user data entry and HeroData before the view is rebuilt.
        /// </summary>
        private void OnHeroQuickLevelUpSuccess(CheatHeroQuickLevelUpMessage.ResponseData response, long soldHeroId)
        {
            ClientUserDataManager.Instance.UserData.UpdateHero(response.UpgradedHero);
            HeroData = response.UpgradedHero;

            // Reuses the card created in VisualInit and sets it up again with the new tier,
            // passing false for the boss flag.
            var heroCardUi = GetComponentInChildren<HeroCardUICommon>();
            heroCardUi.Setup(
                response.UpgradedHero.OccupationName,
                -1,
                response.UpgradedHero.Tier,
                false,
                false,
                false,
                false,
                false);

            // Called with instant left true, so the bar jumps to its new value without animating.
            SetExpBarAndLevelText(response.UpgradedHero.Tier, response.UpgradedHero.Experience, response.UpgradedHero.HeroLevel);
            RefreshAttributeItems();
            RefreshAbilities(Buffs, IsInFrontRow);

            ClientUserDataManager.Instance.FireUserHeroDataRefreshedEvent();

            // Same tier button rule as in VisualInit; the tier-up level map is only read when the
            // tier is neither Tier0 nor Legendary, because of the short-circuit.
            if (HeroData.Tier == HeroTier.Tier0 ||
                HeroData.Tier == HeroTier.Legendary ||
                HeroData.HeroLevel < HeroConstants.HeroTierUpLevelMap[HeroData.Tier])
            {
                UpgradeTierButton.VisuallyDisable(true);
            }
            else
            {
                UpgradeTierButton.VisuallyDisable(false);
                UpgradeTierButton.interactable = !InGamePlay;
            }
        }

        private void OnHeroQuickLevelUpFailed(string errorMessage)
        {
            ScreenStack.Instance.PopupNoCloseButton(errorMessage, "OK");
        }

        /// <summary>
        /// Opens the level-up popup for an owned hero below the level cap, which reports back
        /// through OnHeroLevelUpSuccess.
        /// </summary>
        private void OnUpgradeClicked()
        {
            if (!(HeroData is UserHeroData))
            {
                return;
            }

            // Example: at level 18 with a cap of 18, a message box is shown and no popup opens.
            if (HeroData.HeroLevel >= MaxAllowedHeroLevel)
            {
                ScreenStack.Instance.PopupNoCloseButton("Max level reached. Higher level can be reached in future build.", "OK");
                return;
            }

            // A hero already at the absolute maximum level gets no popup and no message.
            if (HeroData.HeroLevel == HeroConstants.MaxHeroLevel)
            {
                return;
            }

            // PushScreenNew is a coroutine, so it must be started from this MonoBehaviour; the
            // setup callback hands the popup the hero, the success handler and this popup.
            StartCoroutine(
                ScreenStack.Instance.PushScreenNew<HeroLevelUpPopup>("Screens/HeroLevelUpPopup/Screen",
                    popup =>
                    {
                        popup.Setup(HeroData, OnHeroLevelUpSuccess, this);
                    },
                    ScreenFade.FadeinTypes.ClassicPopup,
                    true,
                    true));
        }

        /// <summary>
        /// Tier0 and Legendary heroes cannot be tiered up, so the click is ignored; other owned
        /// heroes get the tier-up popup, which reports back through OnHeroTierUpgradedSuccess.
        /// </summary>
        private void OnUpgradeTierClicked()
        {
            if (!(HeroData is UserHeroData))
            {
                return;
            }

            if (HeroData.Tier == HeroTier.Tier0 || HeroData.Tier == HeroTier.Legendary)
            {
                return;
            }

            StartCoroutine(
                ScreenStack.Instance.PushScreenNew<HeroTierUpPopup>("Screens/HeroTierUpPopup/Screen",
                    popup =>
                    {
                        popup.Setup(HeroData, OnHeroTierUpgradedSuccess, this);
                    },
                    ScreenFade.FadeinTypes.ClassicPopup,
                    true,
                    true));
        }

        /// <summary>
        /// Shows the occupation's background text next to the portrait; occupations with no
        /// background text produce no tooltip.
        /// </summary>
        private void OnHeroPortraitClicked()
        {
            var occupation = HeroFactory.Instance.OccupationMap[HeroData.OccupationName];
            if (string.IsNullOrEmpty(occupation.BackgroundInfo))
            {
                return;
            }

            // The tooltip is anchored to the portrait's RectTransform inside the parent Canvas,
            // using the fixed offset and width given here.
            ToolTipPopup.Create("UICommon",
                "ToolTipNoTitle",
                HeroPortraitTouchArea.GetComponent<RectTransform>(),
                GetComponentInParent<Canvas>(),
                string.Empty,
                occupation.BackgroundInfo,
                new Vector2(20f, -15f),
                580);
        }

        /// <summary>
        /// Applies the tier-up result: replaces the hero, rebuilds the card, tier text, attributes
        /// and abilities, stores the new element shard count, then fires both refresh events.
        /// </summary>
        private void OnHeroTierUpgradedSuccess(UpgradeHeroCardTierMessage.ResponseData response)
        {
            ClientUserDataManager.Instance.UserData.UpdateHero(response.UpgradedHero);
            HeroData = response.UpgradedHero;

            var heroCardUi = GetComponentInChildren<HeroCardUICommon>();
            heroCardUi.Setup(
                response.UpgradedHero.OccupationName,
                -1,
                response.UpgradedHero.Tier,
                false,
                false,
                false,
                false,
                false);

            // The tier enum is cast to int for display, so the text shows its numeric value.
            TierText.text = string.Format("Tier {0}", (int)HeroData.Tier);
            RefreshAttributeItems();
            RefreshAbilities(Buffs, IsInFrontRow);

            // The server returns the remaining shard count for the spent element, which is set
            // directly rather than subtracted locally.
            ClientUserDataManager.Instance.UserData.InventoryData.SetElementShardCount(response.Element, response.ElementShardCount);
            ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
            ClientUserDataManager.Instance.FireUserHeroDataRefreshedEvent();

            // The tier just changed, so the tier button is rechecked against the tier-up level of
            // the new tier.
            if (HeroData.Tier == HeroTier.Tier0 ||
                HeroData.Tier == HeroTier.Legendary ||
                HeroData.HeroLevel < HeroConstants.HeroTierUpLevelMap[HeroData.Tier])
            {
                UpgradeTierButton.VisuallyDisable(true);
            }
            else
            {
                UpgradeTierButton.VisuallyDisable(false);
                UpgradeTierButton.interactable = !InGamePlay;
            }
        }

        private void OnHeroTierUpgradedFailed(string error)
        {
            ScreenStack.Instance.PopupNoCloseButton("Upgrade Hero Tier Failed! " + error, "OK");
        }

        /// <summary>
        /// Applies the level-up result the same way as the tier-up: new hero, card, exp bar,
        /// attributes and abilities, then the server's gold total and both refresh events.
        /// </summary>
        private void OnHeroLevelUpSuccess(UpgradeHeroCardMessage.ResponseData response)
        {
            ClientUserDataManager.Instance.UserData.UpdateHero(response.UpgradedHero);
            HeroData = response.UpgradedHero;

            var heroCardUi = GetComponentInChildren<HeroCardUICommon>();
            heroCardUi.Setup(
                response.UpgradedHero.OccupationName,
                -1,
                response.UpgradedHero.Tier,
                false,
                false,
                false,
                false,
                false);

            SetExpBarAndLevelText(response.UpgradedHero.Tier, response.UpgradedHero.Experience, response.UpgradedHero.HeroLevel);
            RefreshAttributeItems();
            RefreshAbilities(Buffs, IsInFrontRow);

            // Gold is overwritten with the server's total rather than reduced by a locally
            // computed cost.
            ClientUserDataManager.Instance.UserData.InventoryData.Gold = response.Gold;
            ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
            ClientUserDataManager.Instance.FireUserHeroDataRefreshedEvent();

            // A level-up can reach the tier-up level, so the tier button is rechecked here.
            if (HeroData.Tier == HeroTier.Tier0 ||
                HeroData.Tier == HeroTier.Legendary ||
                HeroData.HeroLevel < HeroConstants.HeroTierUpLevelMap[HeroData.Tier])
            {
                UpgradeTierButton.VisuallyDisable(true);
            }
            else
            {
                UpgradeTierButton.VisuallyDisable(false);
                UpgradeTierButton.interactable = !InGamePlay;
            }
        }

        private void OnHeroUpgradedFailed(string error)
        {
            ScreenStack.Instance.PopupNoCloseButton("Upgrade Hero Failed! " + error, "OK");
        }

        /// <summary>
        /// Previews potions without changing HeroData: a copy of the hero receives the extra
        /// experience, its level is derived from it, and the bar and attribute differences show the
        /// result.
        /// </summary>
        private void OnUsedExpPotionCountChanged(int expSmallCount, int expMediumCount, int expLargeCount)
        {
            if (!(HeroData is UserHeroData))
            {
                return;
            }
            var occupation = HeroFactory.Instance.OccupationMap[HeroData.OccupationName];
            // Example: 2 small and 1 medium potion give 2 times the small potion value plus the
            // medium value, and no large value.
            var totalExp = expSmallCount * ExpPotionSmallExperience +
                            expMediumCount*ExpPotionMediumExperience +
                            expLargeCount*ExpPotionLargeExperience;

            // A separate copy is used so that the shown hero and the user data stay untouched
            // until a level-up is confirmed.
            var heroDataAfterPotions = new UserHeroData();
            heroDataAfterPotions.Set(HeroData as UserHeroData);
            heroDataAfterPotions.Experience = heroDataAfterPotions.Experience + totalExp;

            // The level is recomputed from the new total, so a preview can cross several levels at
            // once.
            heroDataAfterPotions.HeroLevel =
                (short)UserHeroExperienceManager.Instance.GetLevel(heroDataAfterPotions.Experience);

            var attributesBefore = HeroFactory.Instance.GetHeroAttributes(HeroData.OccupationName, HeroData.HeroLevel, HeroData.Tier);
            var attributesAfter = HeroFactory.Instance.GetHeroAttributes(heroDataAfterPotions.OccupationName,
                heroDataAfterPotions.HeroLevel,
                heroDataAfterPotions.Tier);

            // Animated (instant false), and the current tier is passed; the bar wraps around if
            // the previewed experience passes a level boundary.
            SetExpBarAndLevelText(HeroData.Tier, heroDataAfterPotions.Experience, heroDataAfterPotions.HeroLevel, false);
            ShowAttributeValueDifference(attributesBefore, attributesAfter);
        }

        /// <summary>
        /// Sets a signed difference on each of the five attribute rows, together with a flag that
        /// is true when the value grows; rows with no change get an empty text.
        /// </summary>
        private void ShowAttributeValueDifference(HeroAttributes fromAttributes, HeroAttributes toAttributes)
        {
            if (toAttributes.MajorAttack - fromAttributes.MajorAttack != 0)
            {
                // The +#;-# format puts a sign on both positive and negative numbers, so 5 shows
                // as "+5" and -3 as "-3"; zero never reaches it.
                _majorAttack.SetDifferenceValue(string.Format("{0:+#;-#}", toAttributes.MajorAttack - fromAttributes.MajorAttack),
                    toAttributes.MajorAttack - fromAttributes.MajorAttack > 0);
            }
            else
            {
                _majorAttack.SetDifferenceValue(string.Empty, true);
            }

            if (toAttributes.SecondaryAttack - fromAttributes.SecondaryAttack != 0)
            {
                _secondaryAttack.SetDifferenceValue(string.Format("{0:+#;-#}", toAttributes.SecondaryAttack - fromAttributes.SecondaryAttack),
                    toAttributes.SecondaryAttack - fromAttributes.SecondaryAttack > 0);
            }
            else
            {
                _secondaryAttack.SetDifferenceValue(string.Empty, true);
            }

            if (toAttributes.MaxHealth - fromAttributes.MaxHealth != 0)
            {
                _health.SetDifferenceValue(string.Format("{0:+#;-#}", toAttributes.MaxHealth - fromAttributes.MaxHealth),
                    toAttributes.MaxHealth - fromAttributes.MaxHealth > 0);
            }
            else
            {
                _health.SetDifferenceValue(string.Empty, true);
            }

            if (toAttributes.Speed - fromAttributes.Speed != 0)
            {
                _speed.SetDifferenceValue(string.Format("{0:+#;-#}", toAttributes.Speed - fromAttributes.Speed),
                    toAttributes.Speed - fromAttributes.Speed > 0);
            }
            else
            {
                _speed.SetDifferenceValue(string.Empty, true);
            }

            if (toAttributes.CriticalHitChance - fromAttributes.CriticalHitChance != 0)
            {
                _critcalChance.SetDifferenceValue(string.Format("{0:+D}", toAttributes.CriticalHitChance - fromAttributes.CriticalHitChance),
                    toAttributes.CriticalHitChance - fromAttributes.CriticalHitChance > 0);
            }
            else
            {
                _critcalChance.SetDifferenceValue(string.Empty, true);
            }
        }

        /// <summary>
        /// Closes with a transparency fade, but only after the fade-in has finished and only once.
        /// </summary>
        private void OnCloseButtonClicked()
        {
            if (_afterFadein && !_fadeingOut)
            {
                _fadeingOut = true;

                ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.Transparency);
            }
        }

        /// <summary>
        /// Instantiates one attribute row under the parent and sets it up with the given attribute
        /// type, values, buffs, abilities, row flag and label.
        /// </summary>
        private HeroAttributeItem CreateHeroAttributeItem(
            HeroAttributeItem prefab,
            GameObject parent,
            HeroAttributeItem.AttributeType attributeType,
            HeroAttributes heroAttributes,
            List<UnitBuff> buffs,
            List<string> heroAbilities,
            bool isInFrontRow,
            string description)
        {
            var attributeItem = (Instantiate(prefab) as HeroAttributeItem).GetComponent<HeroAttributeItem>();
            // SetParent keeps the world transform by default, so local scale, rotation and
            // position are reset below to make the row line up in the panel.
            attributeItem.transform.SetParent(parent.transform);
            attributeItem.Setup(attributeType, heroAttributes, buffs, heroAbilities, isInFrontRow, description);
            attributeItem.transform.localScale = Vector3.one;
            attributeItem.transform.localRotation = Quaternion.identity;
            attributeItem.transform.localPosition = Vector3.zero;

            return attributeItem;
        }

        /// <summary>
        /// Reapplies the current HeroData to the existing rows; it relies on
        /// SetupHeroAttributeItems having created them first, and the labels are cleared to empty
        /// strings here.
        /// </summary>
        private void RefreshAttributeItems()
        {
            var heroAttributes = HeroFactory.Instance.GetHeroAttributes(HeroData.OccupationName, HeroData.HeroLevel, HeroData.Tier);
            var heroAbilities = HeroFactory.Instance.GetHeroAbilityNames(HeroData);
            _majorAttack.Setup(HeroAttributeItem.AttributeType.MajorAttackValue, heroAttributes, Buffs, heroAbilities, IsInFrontRow, string.Empty);
            _secondaryAttack.Setup(HeroAttributeItem.AttributeType.SecondaryAttackValue, heroAttributes, Buffs, heroAbilities, IsInFrontRow, string.Empty);
            _health.Setup(HeroAttributeItem.AttributeType.HealthPoint, heroAttributes, Buffs, heroAbilities, IsInFrontRow, string.Empty);
            _speed.Setup(HeroAttributeItem.AttributeType.Speed, heroAttributes, Buffs, heroAbilities, IsInFrontRow, string.Empty);
            _critcalChance.Setup(HeroAttributeItem.AttributeType.CriticalAttackChance, heroAttributes, Buffs, heroAbilities, IsInFrontRow, string.Empty);
        }

        /// <summary>
        /// Builds the whole view once from the given hero: name, exp bar, attribute rows, card,
        /// tier texts, tier button and ability panels.
        /// </summary>
        private void VisualInit(HeroData heroData, List<UnitBuff> buffs, bool isInFrontRow)
        {
            // The popup cannot be built without a hero, so a null one stops Start with an
            // exception.
            if (heroData == null)
            {
                throw new UnityException("HeroData is null for the details popup!");
            }

            var occupation = HeroFactory.Instance.OccupationMap[heroData.OccupationName];
            OccupationName.text = LanguageManager.Instance.GetTextValue(occupation.ClientDisplayName);

            // Only owned heroes carry experience; any other hero data gets an empty bar and just
            // the level text.
            var userHeroData = heroData as UserHeroData;
            if (userHeroData != null)
            {
                SetExpBarAndLevelText(heroData.Tier, userHeroData.Experience, heroData.HeroLevel);
            }
            else
            {
                ExpBar.Value = 0f;
                ExpText.text = string.Empty;
                LevelText.text = string.Format("Lv {0}", heroData.HeroLevel);
            }

            SetupHeroAttributeItems(heroData, buffs, isInFrontRow);

            // The card is created under HeroCardAnchor, which keeps its tooltip from showing on
            // mouse over.
            var heroCardUi = ResourceManager.InstantiateRectTransformPrefab("Menu",
                "Common/Controls/HeroCardUICommon",
                HeroCardAnchor,
                Vector2.zero).GetComponent<HeroCardUICommon>();
            // Only LevelMonsterData can be shown as a boss; every other hero type passes false.
            var isBoss = (heroData is LevelMonsterData) && (heroData as LevelMonsterData).IsBoss;
            heroCardUi.Setup(heroData.OccupationName, -1, heroData.Tier, false, false, false, false, isBoss);

            TierText.text = string.Format("Tier {0}", (int)heroData.Tier);
            HeroTypeText.text = occupation.HeroType.ToString();

            // Disabled for Tier0, for Legendary, or below the tier-up level of the current tier;
            // otherwise enabled, and interactable only outside gameplay.
            if (heroData.Tier == HeroTier.Tier0 ||
                heroData.Tier == HeroTier.Legendary ||
                heroData.HeroLevel < HeroConstants.HeroTierUpLevelMap[heroData.Tier])
            {
                UpgradeTierButton.VisuallyDisable(true);
            }
            else
            {
                UpgradeTierButton.VisuallyDisable(false);
                UpgradeTierButton.interactable = !InGamePlay;
            }

            // Runs last, after the attribute rows, and adds the panels to _abilityPanels, which
            // later refreshes depend on.
            SetupAbilities(heroData, buffs, isInFrontRow);
        }

        /// <summary>
        /// Creates the five attribute rows in display order (health, major attack, secondary
        /// attack, speed, critical chance) and stores each in its field for later refreshes.
        /// </summary>
        private void SetupHeroAttributeItems(HeroData heroData, List<UnitBuff> buffs, bool isInFrontRow)
        {
            var heroAttributes = HeroFactory.Instance.GetHeroAttributes(heroData.OccupationName, heroData.HeroLevel, heroData.Tier);
            var heroAbilities = HeroFactory.Instance.GetHeroAbilityNames(heroData);

            _health = CreateHeroAttributeItem(HeroAttributeItemPrefab,
                AttributesPanel,
                HeroAttributeItem.AttributeType.HealthPoint,
                heroAttributes,
                buffs,
                heroAbilities,
                isInFrontRow,
                "Health points");
            _majorAttack = CreateHeroAttributeItem(HeroAttributeItemPrefab,
                AttributesPanel,
                HeroAttributeItem.AttributeType.MajorAttackValue,
                heroAttributes,
                buffs,
                heroAbilities,
                isInFrontRow,
                "Gold element attack value");
            _secondaryAttack = CreateHeroAttributeItem(HeroAttributeItemPrefab,
                AttributesPanel,
                HeroAttributeItem.AttributeType.SecondaryAttackValue,
                heroAttributes,
                buffs,
                heroAbilities,
                isInFrontRow,
                "Wood element attack value");
            _speed = CreateHeroAttributeItem(HeroAttributeItemPrefab,
                AttributesPanel,
                HeroAttributeItem.AttributeType.Speed,
                heroAttributes,
                buffs,
                heroAbilities,
                isInFrontRow,
                "Speed");
            _critcalChance = CreateHeroAttributeItem(HeroAttributeItemPrefab,
                AttributesPanel,
                HeroAttributeItem.AttributeType.CriticalAttackChance,
                heroAttributes,
                buffs,
                heroAbilities,
                isInFrontRow,
                "Critical hit chance");
        }

        /// <summary>
        /// Creates one panel per ability slot from MaxAbilityCount, passing each panel its slot
        /// index and OnHeroAbilityUpgraded as its success callback.
        /// </summary>
        private void SetupAbilities(HeroData heroData, List<UnitBuff> buffs, bool isInFrontRow)
        {
            for (var i = 0; i < MaxAbilityCount; i ++)
            {
                var abilityPanelObject = ResourceManager.InstantiateRectTransformPrefab("UICommon",
                    "HeroDetailsPopup/AbilityPanel",
                    AbilityPanelParent,
                    Vector2.zero);
                var abilityPanel = abilityPanelObject.GetComponent<HeroAbilityPanel>();
                abilityPanel.Setup(heroData, i, buffs, isInFrontRow, InGamePlay, Undiscovered, OnHeroAbilityUpgraded);
                // The list index equals the slot index, which OnHeroAbilityUpgraded relies on to
                // find the panel that was upgraded.
                _abilityPanels.Add(abilityPanel);
            }
        }

        /// <summary>
        /// Sets up each existing panel again with the current HeroData; it creates none, so it only
        /// works after SetupAbilities.
        /// </summary>
        private void RefreshAbilities(List<UnitBuff> buffs, bool isInFrontRow)
        {
            for (var i = 0; i < _abilityPanels.Count; i++)
            {
                _abilityPanels[i].Setup(HeroData, i, buffs, isInFrontRow, InGamePlay, Undiscovered, OnHeroAbilityUpgraded);
            }
        }

        /// <summary>
        /// Called by an ability panel after the server accepts an ability upgrade; it logs
        /// analytics, stores the upgraded hero, updates mythril and plays the panel's success
        /// animation.
        /// </summary>
        private void OnHeroAbilityUpgraded(UpgradeHeroAbilityMessage.ResponseData response, int abilityIndex)
        {
            // Analytics use the campaign's total level order and the new level of the upgraded
            // ability, both read before the user data is updated.
            var totalLevel = GamePlayConfigManager.Instance.GetTotalLevelOrder(ClientUserDataManager.Instance.UserData.Campaign.Race,
                ClientUserDataManager.Instance.UserData.Campaign.LevelOrder);
            AnalyticsEventHelper.HeroSkillLevelUp(response.UpgradedHero.OccupationName,
                abilityIndex,
                response.UpgradedHero.AbilityLevels[abilityIndex],
                ClientUserDataManager.Instance.UserData.Campaign.Race,
                totalLevel);

            // Attribute rows are refreshed at once, while the ability panels are refreshed only
            // from the animation callback below, so the upgrade effect plays before the panel
            // changes.
            ClientUserDataManager.Instance.UserData.UpdateHero(response.UpgradedHero);
            HeroData = response.UpgradedHero;

            RefreshAttributeItems();

            var inventoryData = ClientUserDataManager.Instance.UserData.InventoryData;
            inventoryData.Mythril = response.Mythril;
            ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
            ClientUserDataManager.Instance.FireUserHeroDataRefreshedEvent();

            // Close is blocked while the animation plays, and the animation's second callback
            // turns it back on.
            ButtonClose.interactable = false;
            _abilityPanels[abilityIndex].PlayUpgradeSuccessAnimation(
                () =>
                {
                    RefreshAbilities(Buffs, IsInFrontRow);
                },
                () =>
                {
                    ButtonClose.interactable = true;
                });
        }

        /// <summary>
        /// Writes the level and experience texts and sets the bar either at once or animated, and
        /// updates the level-up button to match.
        /// </summary>
        private void SetExpBarAndLevelText(
            HeroTier tier,
            int exp,
            int currentLevel,
            bool instant = true)
        {
            // The level derived from experience may be above the stored level when a level-up is
            // pending, but never below it; that case throws.
            var levelByExperience = UserHeroExperienceManager.Instance.GetLevel(exp);
            if (levelByExperience < currentLevel)
            {
                throw new Exception(string.Format("exp {0} doesn't match hero's level {1}!", exp, currentLevel));
            }

            LevelText.text = string.Format("Lv {0}", currentLevel);

            // At the maximum level there is no next level to reach, so only the experience gained
            // past the current level is shown.
            if (currentLevel == HeroConstants.MaxHeroLevel)
            {
                var expOfCurrentLevel = UserHeroExperienceManager.Instance.GetRequiredExpForLevel(currentLevel);
                var currentExp = exp - expOfCurrentLevel;
                ExpText.text = string.Format("{0}/(Maxed Out)", currentExp);
            }
            else
            {
                // Example: if level 3 needs 100 and level 4 needs 250, then an experience of 160
                // shows "60/150".
                var expOfCurrentLevel = UserHeroExperienceManager.Instance.GetRequiredExpForLevel(currentLevel);
                var currentExp = exp - expOfCurrentLevel;
                var expOfNextLevel = UserHeroExperienceManager.Instance.GetRequiredExpForLevel(currentLevel + 1);
                var requiredExp = expOfNextLevel - expOfCurrentLevel;
                ExpText.text = string.Format("{0}/{1}", currentExp, requiredExp);
            }

            // A full bar marks both the maximum level and a pending level-up; otherwise the bar
            // shows progress toward the next level.
            var ratio = 0f;
            if (currentLevel == HeroConstants.MaxHeroLevel)
            {
                ratio = 1f;
                LevelUpButton.VisuallyDisable(true);
            }
            else if (levelByExperience > currentLevel)
            {
                // Experience already covers a higher level, so the bar is full and the level-up
                // button is made interactable outside gameplay.
                ratio = 1f;
                LevelUpButton.interactable = !InGamePlay;
            }
            else
            {
                var expOfCurrentLevel = UserHeroExperienceManager.Instance.GetRequiredExpForLevel(currentLevel);
                var expOfNextLevel = UserHeroExperienceManager.Instance.GetRequiredExpForLevel(currentLevel + 1);
                // Using the example above, (160-100)/(250-100) gives a bar value of 0.4.
                ratio = (float)(exp - expOfCurrentLevel) / (expOfNextLevel - expOfCurrentLevel);
                LevelUpButton.VisuallyDisable(true);
            }

            if (instant)
            {
                ExpBar.Value = ratio;
            }
            else
            {
                // A running animation is stopped before a new one starts, so two animations never
                // drive the bar at once.
                if (_expBarAnimation != null)
                {
                    _expBarAnimation.Stop(true);
                }
                // The direction comes from the experience change, not the bar values, so a drop in
                // the ratio while experience grows means a level was crossed.
                var isForward = exp > _previousExp;
                var currentRatio = ExpBar.Value;
                Debug.LogWarning("Create animating exp bar from " + currentRatio + " to " + ratio + "isforward " + isForward);
                // The completion callback clears the field so the next call does not stop an
                // animation that has already finished.
                _expBarAnimation = PendingAction.CreateNewWithGenericArg<float, float, bool>("Animating exp bar",
                    DoAnimateExpBar,
                    action =>
                    {
                        _expBarAnimation = null;
                    },
                    currentRatio,
                    ratio,
                    isForward);
            }

            // Stored after both the instant and the animated path, so the next animated call
            // compares against this value.
            _previousExp = exp;
        }

        /// <summary>
        /// Moves the bar from fromRatio to toRatio at ExpBarSpeed per second; when the direction
        /// and the two ratios disagree, it splits into two chained runs across the 0/1 boundary.
        /// </summary>
        private IEnumerator DoAnimateExpBar(float fromRatio, float toRatio, bool isForward)
        {
            // Forward but ending lower means a level was crossed; for example, 0.8 to 0.3 runs 0.8
            // to 1 and then 0 to 0.3.
            if (fromRatio > toRatio && isForward)
            {
                var firstPart = PendingAction.CreateNewWithGenericArg<float, float, bool>("Animating exp bar part 1",
                    DoAnimateExpBar,
                    null,
                    fromRatio,
                    1f,
                    true);

                var secondPart = PendingAction.CreateNewWithGenericArg<float, float, bool>("Animating exp bar part 2",
                    DoAnimateExpBar,
                    null,
                    0f,
                    toRatio,
                    true);
                // The second part waits for the first, and this coroutine yields on the second, so
                // it ends only after both have run.
                secondPart.WaitFor(firstPart);
                yield return secondPart.Coroutine;
            }
            else if (fromRatio < toRatio && !isForward)
            {
                // Backward but ending higher wraps the other way; for example, 0.2 to 0.7 runs 0.2
                // to 0 and then 1 to 0.7.
                var firstPart = PendingAction.CreateNewWithGenericArg<float, float, bool>("Animating exp bar part 1",
                    DoAnimateExpBar,
                    null,
                    fromRatio,
                    0f,
                    false);

                var secondPart = PendingAction.CreateNewWithGenericArg<float, float, bool>("Animating exp bar part 2",
                    DoAnimateExpBar,
                    null,
                    1f,
                    toRatio,
                    false);
                secondPart.WaitFor(firstPart);
                yield return secondPart.Coroutine;
            }
            else
            {
                // The bar is first placed at fromRatio, so a run that starts at 0 or 1 in a split
                // begins from the wrap point.
                ExpBar.Value = fromRatio;
                // Each frame moves the bar one step and ends once the target is reached or passed,
                // snapping exactly onto it.
                while (true)
                {
                    if (isForward)
                    {
                        if (ExpBar.Value >= toRatio)
                        {
                            ExpBar.Value = toRatio;
                            break;
                        }
                        // Clamped to 1 so a large frame time cannot push the bar past full.
                        var value = Mathf.Min(1f, ExpBar.Value + Time.deltaTime*ExpBarSpeed);
                        ExpBar.Value = value;
                    }
                    else
                    {
                        if (ExpBar.Value <= toRatio)
                        {
                            ExpBar.Value = toRatio;
                            break;
                        }
                        var value = Mathf.Max(0f, ExpBar.Value - Time.deltaTime*ExpBarSpeed);
                        ExpBar.Value = value;
                    }

                    // Waits one frame between steps, so the speed follows Time.deltaTime.
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Called by ScreenLogic once the fade-in has finished; from then on Close is accepted.
        /// </summary>
        protected override void OnAfterFadein()
        {
            _afterFadein = true;
        }

        /// <summary>
        /// Shows again the gameplay action progress queue that Start hid, if a gameplay context
        /// exists.
        /// </summary>
        protected override void OnAfterFadeout()
        {
            if (GamePlayContext.Instance != null)
            {
                GamePlayContext.Instance.ActionProgressQueue.Show();
            }
        }
    }
}
