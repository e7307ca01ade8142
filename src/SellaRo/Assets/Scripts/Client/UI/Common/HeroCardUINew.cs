/*
 * Drives one hero card inside a CardSelectionPanel. It loads either a user's hero or an
 * undiscovered hero into the shared HeroCardUICommon visuals, fills the experience bar, and reacts
 * to taps. LoadUserHeroData or LoadUndiscoveredHero sets the usage mode. OnClicked and ShowButtons
 * then read that mode to decide whether to open the details popup, forward the tap to a
 * HeroDropSlot the panel is waiting on, or pop up the Equip, Change Position and Info button
 * strip. While shown, the strip is reparented into the scroll content, and HideButtons returns it
 * to the card. The panel's ClickedHeroCard is used to close the previous card's strip when another
 * card opens its own.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Client.UI.Screens;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.UI.Common;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Screen = Scripts.Client.UI.BasicControls.Screen;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;

namespace SellaRo.Assets.Scripts.Client.UI.Common
{
    public class HeroCardUINew : MonoBehaviour
    {
        public HeroCardUICommon HeroCardUICommon;
        
        /// <summary>
        /// This Animator receives the ShowButtons and HideButtons triggers. It is also the object
        /// that gets moved between the card and the scroll content.
        /// </summary>
        public Animator ButtonsParent;
        public Button ButtonEquip;
        public Button ButtonChangePosition;
        public Button ButtonInfo;
        public TMP_Text ButtonInfoText;

        public Action<UserHeroData> OnEquipHeroCardClicked;

        /// <summary>
        /// These bound the canvas-space y range that a tapped card is scrolled into before its
        /// buttons appear.
        /// </summary>
        private const float NotBlockedMinY = 280f;
        private const float NotBlockedMaxY = 1100f;

        private Screen _parentScreen;

        //Adding the Equipped mark to the card
        private bool _equipped;

        public Material SpriteBlackWhiteMaterial;

        public ProgressBar ExpBar;
        public TMP_Text ExpText;
        
        /// <summary>
        /// Until a load method runs, this holds the enum's first value, EquippedHeroCard.
        /// </summary>
        private Usage _usage;

        public UserHeroData HeroData { get; private set; }

        /// <summary>
        /// The setter also updates the equipped mark. LoadUserHeroData sets the field directly and
        /// lets Setup set the mark instead.
        /// </summary>
        public bool Equipped
        {
            get
            {
                return _equipped;
            }
            set
            {
                _equipped = value;
                HeroCardUICommon.EquippedMark.SetActive(value);
            }
        }

        /// <summary>
        /// The occupation name is kept separately so undiscovered cards, which have no HeroData,
        /// can still open the popup.
        /// </summary>
        private string _heroOccupation;

        private Vector2 _buttonsOriginalPosition;

        /// <summary>
        /// EquipTargetHeroCard ignores taps and UndiscoveredHeroCard opens a popup. Only the other
        /// three usages reach ShowButtons, which throws for anything outside its cases.
        /// </summary>
        public enum Usage
        {
            EquippedHeroCard,
            InventoryHeroCard,
            CampaignFightEndBonusHeroCard,
            EquipTargetHeroCard,
            UndiscoveredHeroCard
        }

        // Use this for initialization
        private void Start()
        {
            // The strip's position is captured before anything reparents it. HideButtons puts it
            // back here.
            _buttonsOriginalPosition = ButtonsParent.GetComponent<RectTransform>().anchoredPosition;
            GetComponent<Button>().onClick.AddListener(OnClicked);

            _parentScreen = global::Common.Assets.Scripts.Common.Helper.FindFirstParentWithComponent<Screen>(gameObject);

            ButtonInfo.onClick.AddListener(OnButtonInfoClicked);
            ButtonEquip.onClick.AddListener(OnButtonEquipClicked);
            ButtonChangePosition.onClick.AddListener(OnButtonChangePositionClicked);

            // Cards start with the strip hidden and the card's own button enabled.
            HideButtons();
        }

        public void OnClicked()
        {
            if (_usage == Usage.EquipTargetHeroCard) return;

            if (_usage == Usage.UndiscoveredHeroCard)
            {
                StartCoroutine(ScreenStack.Instance.PushScreenNew<HeroDetailsPopup>("HeroDetailsPopup/Screen", (popup) =>
                {
                    // An undiscovered hero is shown as level 1, Common tier, with four abilities
                    // all at level 1.
                    popup.HeroData = new HeroData
                    {
                        OccupationName = _heroOccupation,
                        HeroLevel = 1,
                        Tier = HeroTier.Common,
                        AbilityLevels = new List<int> { 1, 1, 1, 1 }
                    };
                    popup.Undiscovered = true;
                }, ScreenFade.FadeinTypes.ClassicPopup, true, true, false));

                return;
            }

            //Scroll selected hero card to appropriate position before show buttons
            Vector3 screenPos = GetComponent<RectTransform>().ToViewPosition(ScreenStack.Instance.MainCamera);
            Canvas canvas = GetComponentInParent<Canvas>();
            // The view y is scaled by the canvas pixel height and divided by the scale factor to
            // get canvas units. For example, 0.1 × 1920 / 1 = 192, which is below 280, so the card
            // is scrolled up.
            float screenY = screenPos.y * canvas.pixelRect.height / canvas.scaleFactor;

            if (screenY < NotBlockedMinY)
            {
                ScrollRectEx scrollRect = GetComponentInParent<ScrollRectEx>();
                var viewportHeight = scrollRect.viewport.rect.height;
                var contentHeight = scrollRect.content.rect.height;
                // The pixel gap is converted to a normalized scroll amount. For example, (280 −
                // 192) / (2000 − 1200) = 0.11, so 0.5 becomes 0.39, and the clamp keeps the result
                // in 0..1.
                var percentage = (NotBlockedMinY - screenY) / (contentHeight - viewportHeight);
                var newValue = Mathf.Clamp01(scrollRect.verticalNormalizedPosition - percentage);
                // The scroll is animated linearly over 0.1 seconds.
                ITweenHelper.ValueTo(scrollRect.gameObject, scrollRect.verticalNormalizedPosition, newValue, 0.1f, iTween.LoopType.none, iTween.EaseType.linear, value =>
                    {
                        scrollRect.verticalNormalizedPosition = value;
                    }, null);
            }
            else if (screenY > NotBlockedMaxY)
            {
                ScrollRectEx scrollRect = GetComponentInParent<ScrollRectEx>();
                var viewportHeight = scrollRect.viewport.rect.height;
                var contentHeight = scrollRect.content.rect.height;
                var percentage = (screenY - NotBlockedMaxY) / (contentHeight - viewportHeight);
                // Raising the normalized position moves the content down, which brings a card that
                // sits too high back into the band.
                var newValue = Mathf.Clamp01(scrollRect.verticalNormalizedPosition + percentage);
                ITweenHelper.ValueTo(scrollRect.gameObject, scrollRect.verticalNormalizedPosition, newValue, 0.1f, iTween.LoopType.none, iTween.EaseType.linear, value =>
                    {
                        scrollRect.verticalNormalizedPosition = value;
                    }, null);
            }

            // The card assumes it sits under a CardSelectionPanel and uses it without a null
            // check.
            var cardSelectionPanel = global::Common.Assets.Scripts.Common.Helper.FindFirstParentWithComponent<CardSelectionPanel>(gameObject);
            // The first tap clears the card's new flag and refreshes the main screen.
            if (ClientUserDataManager.Instance.IsHeroCardNew(HeroData.OccupationName))
            {
                ClientUserDataManager.Instance.SetHeroCardNew(HeroData.OccupationName, false);
                cardSelectionPanel.SetHeroNotNew(HeroData.OccupationName);
                MainScreen.Instance.OnUserHeroDataRefreshed();
            }
            // If the panel is waiting for an equip or position target and this card sits in a
            // HeroDropSlot, the tap goes to the slot and no buttons are shown.
            if (cardSelectionPanel.WaitingForEquipHeroCard != null && transform.parent.GetComponent<HeroDropSlot>() != null)
            {
                transform.parent.GetComponent<HeroDropSlot>().OnEquipHeroCardClicked();
            }
            else if (cardSelectionPanel.WaitingForChangePositionCard != null && transform.parent.GetComponent<HeroDropSlot>() != null)
            {
                if (cardSelectionPanel.WaitingForChangePositionCard.HeroData != HeroData) //click the same card will just quit waiting
                {
                    transform.parent.GetComponent<HeroDropSlot>().OnChangeHeroPositionClicked();
                }
            }
            else
            {
                // The card's own button is disabled while the strip is open, so repeat taps are
                // ignored until HideButtons re-enables it.
                GetComponent<Button>().enabled = false;
                ShowButtons();

                // Only one strip stays open: the previously clicked card closes its own.
                if (cardSelectionPanel.ClickedHeroCard != null && cardSelectionPanel.ClickedHeroCard != this)
                {
                    cardSelectionPanel.ClickedHeroCard.HideButtons();
                }

                cardSelectionPanel.ClickedHeroCard = this;
            }
        }

        public void HideButtons()
        {
            GetComponent<Button>().enabled = true;
            ButtonsParent.SetTrigger("HideButtons");

            // With worldPositionStays false, the strip returns to the card's local space before
            // its anchored position is restored.
            ButtonsParent.transform.SetParent(gameObject.transform, false); //set back to original parent
            ButtonsParent.GetComponent<RectTransform>().anchoredPosition = _buttonsOriginalPosition;
        }

        private void ShowButtons()
        {
            // "Level Up" is shown when the experience already earns a higher level than the stored
            // one.
            bool levelUp = UserHeroExperienceManager.Instance.GetLevel(HeroData.Experience) > HeroData.HeroLevel;
            ButtonInfoText.text = levelUp ? "Level Up" : "Info";

            switch (_usage)
            {
                case Usage.EquippedHeroCard:
                    {
                        ButtonEquip.gameObject.SetActive(false);
                        ButtonChangePosition.gameObject.SetActive(true);
                        ButtonInfo.gameObject.SetActive(true);

                        break;
                    }
                case Usage.InventoryHeroCard:
                    {
                        if (Equipped)
                        {
                            ButtonEquip.gameObject.SetActive(false);
                            ButtonChangePosition.gameObject.SetActive(false);
                            ButtonInfo.gameObject.SetActive(true);
                        }
                        else
                        {
                            ButtonEquip.gameObject.SetActive(true);
                            ButtonChangePosition.gameObject.SetActive(false);
                            ButtonInfo.gameObject.SetActive(true);
                        }

                        break;
                    }
                // Campaign bonus cards leave each button's visibility unchanged.
                case Usage.CampaignFightEndBonusHeroCard:
                    {
                        break;
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // With worldPositionStays true, the strip keeps its on-screen spot. SetParent also
            // makes it the last child of the content, so it draws after the cards.
            ButtonsParent.transform.SetParent(gameObject.
                GetComponentInParent<CardSelectionPanel>().
                GetComponent<ScrollRectEx>().content.transform,
                true);

            ButtonsParent.SetTrigger("ShowButtons");
        }

        public void OnButtonInfoClicked()
        {
            // The strip is put back on the card before the popup opens.
            HideButtons();
            StartCoroutine(ScreenStack.Instance.PushScreenNew<HeroDetailsPopup>("HeroDetailsPopup/Screen", delegate(HeroDetailsPopup popup)
            {
                popup.HeroData = HeroData;
                popup.DisplayAbilityUpgrade = true;
            }, ScreenFade.FadeinTypes.ClassicPopup, true, true, false));
        }

        public void OnButtonEquipClicked()
        {
            HideButtons();
            GetComponentInParent<CardSelectionPanel>().OnEquipHeroCardClicked(this);
        }

        private void OnButtonChangePositionClicked()
        {
            HideButtons();
            GetComponentInParent<CardSelectionPanel>().OnChangePositionClicked(this);
        }

        /// <summary>
        /// The usage passed here decides whether the experience bar shows and which buttons
        /// ShowButtons will offer later.
        /// </summary>
        public void LoadUserHeroData(UserHeroData data, bool equipped,Usage usage)
        {
            HeroData = data;
            _equipped = equipped;
            _usage = usage;
            _heroOccupation = HeroData.OccupationName;

            bool isNew = ClientUserDataManager.Instance.IsHeroCardNew(data.OccupationName);
            bool canLevelUp = UserHeroExperienceManager.Instance.GetLevel(data.Experience) > data.HeroLevel;
            // Tier-up is offered for tiers other than Original and Legendary once HeroLevel
            // reaches that tier's threshold in HeroTierUpLevelMap.
            bool canTierUp = (data.Tier != HeroTier.Original ) && data.Tier !=HeroTier.Legendary && (data.HeroLevel >= HeroConstants.HeroTierUpLevelMap[data.Tier]); //available to tier up
            bool canAbilityUpgrade = HeroAbilityPanel.CanAbilityUpgrade(data);
            if (usage == Usage.InventoryHeroCard || usage == Usage.EquippedHeroCard)
            {
                // New heroes hide the bar, though its text and value are still set below.
                ExpBar.gameObject.SetActive(isNew ? false: true);

                // MaxHeroLevel (30) is treated as the cap. It shows only the experience past that
                // level's requirement.
                if (data.HeroLevel == HeroConstants.MaxHeroLevel)
                {
                    int lastExpRequired = UserHeroExperienceManager.Instance.GetRequiredExpForLevel(data.HeroLevel);
                    int xpProgress = data.Experience - lastExpRequired;
                    ExpText.text = string.Format("{0}/(Maxed Out)", xpProgress);
                }
                else
                {
                    // The text shows progress within the current level. For example, with 400 XP
                    // needed for level 5, 600 for level 6 and 450 XP earned, it reads "50/200".
                    int lastExpRequired = UserHeroExperienceManager.Instance.GetRequiredExpForLevel(data.HeroLevel);
                    int xpProgress = data.Experience - lastExpRequired;
                    int xpNeeded = UserHeroExperienceManager.Instance.GetRequiredExpForLevel(data.HeroLevel + 1) - lastExpRequired;
                    ExpText.text = string.Format("{0}/{1}", xpProgress, xpNeeded);
                }
                

                float slotScale;

                int userHeroDataLevel = UserHeroExperienceManager.Instance.GetLevel(data.Experience);

                // The bar is full when the hero is at the cap or has experience for a higher level
                // that is not yet applied.
                if (data.HeroLevel == HeroConstants.MaxHeroLevel)
                {
                    slotScale = 1;

                }
                else if (userHeroDataLevel > data.HeroLevel)
                {
                    slotScale = 1;
                }
                else
                {
                    int lastExpRequired = UserHeroExperienceManager.Instance.GetRequiredExpForLevel(HeroData.HeroLevel);
                    int nextExpRequired = UserHeroExperienceManager.Instance.GetRequiredExpForLevel(HeroData.HeroLevel + 1);
                    int maxHeroExpSlot = nextExpRequired - lastExpRequired;
                    int heroExpSlot = data.Experience - lastExpRequired;
                    // Same numbers as above: 50 / 200 gives 0.25.
                    slotScale = (float)heroExpSlot / (float)maxHeroExpSlot;
                }
                ExpBar.Value = slotScale;
            }
            else
            {
                ExpBar.gameObject.SetActive(false);
            }
            // The combined level-up, tier-up and ability flags all drive the single LevelUpIcon.
            HeroCardUICommon.Setup(data.OccupationName, data.HeroLevel, data.Tier, isNew, canLevelUp || canTierUp || canAbilityUpgrade, equipped);
        }

        public void LoadUndiscoveredHero(string heroOccupation, bool hideTypeAndElement)
        {
            _equipped = false;
            _usage = Usage.UndiscoveredHeroCard;
            _heroOccupation = heroOccupation;

            ExpBar.gameObject.SetActive(false);
            // A level of -1 hides the level text. The name still goes through HeroFactory, so an
            // empty name gives the placeholder card instead.
            HeroCardUICommon.Setup(heroOccupation, -1, HeroTier.Common, false, false, false, hideTypeAndElement);
            (HeroCardUICommon.PortraitImage).material = SpriteBlackWhiteMaterial;
        }
    }
}
