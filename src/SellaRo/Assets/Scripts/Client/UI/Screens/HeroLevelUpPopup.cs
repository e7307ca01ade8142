/*
 * Confirms a single hero level-up. Setup reads the hero's current and next level attributes plus
 * the gold and card costs, and shows either Level Up/Cancel or Go To Shop/OK depending on whether
 * the user can afford it. Level Up sends UpgradeHeroCardMessage; on success it pushes
 * HeroLevelUpFinishScreen, whose close callback removes this popup and then passes the server
 * response to the handler given to Setup. Go To Shop closes this popup and its parent and opens
 * the shop tab for whichever resource is short. Setup must run before any button is used, since it
 * sets the hero id and cost flags.
 */
using System;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.UI.Screens;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;
using UnityEngine.UI;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using TMPro;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class HeroLevelUpPopup : ScreenLogic
    {
        public GameObject HeroCardAnchor;
        public TMP_Text FromLevelText;
        public TMP_Text ToLevelText;
        public TMP_Text FromHpText;
        public TMP_Text ToHpText;
        public TMP_Text FromMajorAttackText;
        public TMP_Text ToMajorAttackText;
        public TMP_Text FromMinorAttackText;
        public TMP_Text ToMinorAttackText;
        public TMP_Text FromCriticalChanceText;
        public TMP_Text ToCriticalChanceText;
        public TMP_Text RequiredHeroCardsText;
        public TMP_Text RequiredGoldText;
        //Buttons
        public Button ButtonOkMiddle;
        public Button ButtonOkLeft;
        public Button ButtonGoToShop;
        public Button ButtonCancel;
        public Button ButtonLevelUp;
        public Color ErrorColor;
        public Color OriginalTextColor;

        /// <summary>
        /// Hero id sent in the upgrade request, taken from the UserHeroData passed to Setup.
        /// </summary>
        private long _heroId;
        /// <summary>
        /// Called with the server response only after the finish screen is closed, not when the
        /// response arrives.
        /// </summary>
        private Action<UpgradeHeroCardMessage.ResponseData> _heroLevelUpSuccessHandler;
        /// <summary>
        /// Current level + 1; passed as toLevel to the finish screen, which then shows the same
        /// level pair as this popup.
        /// </summary>
        private int _newLevel;
        /// <summary>
        /// Set in Setup; choose which buttons are shown and which shop tab Go To Shop opens.
        /// </summary>
        private bool _notEnoughGold;
        private bool _notEnoughHeroCards;
        private HeroDetailsPopup _parentPopup;

        private void Start()
        {
            // Three different buttons close the popup; Setup decides which of them are visible.
            ButtonOkMiddle.onClick.AddListener(Close);
            ButtonOkLeft.onClick.AddListener(Close);
            ButtonCancel.onClick.AddListener(Close);
            ButtonGoToShop.onClick.AddListener(OnButtonGoToShopClicked);
            ButtonLevelUp.onClick.AddListener(OnButtonLevelUpClicked);
        }

        private void Close()
        {
            ScreenStack.Instance.RemoveScreen(this);
        }

        /// <summary>
        /// Sends the upgrade request and shows a loading circle bound to the pending action until
        /// the request completes.
        /// </summary>
        private void OnButtonLevelUpClicked()
        {
            var userData = ClientUserDataManager.Instance.UserData;
            var msg = new UpgradeHeroCardMessage(new UpgradeHeroCardMessage.RequestData
            {
                UserId = userData.UserId,
                HeroId = _heroId
            });
            // The first callback handles a server reply, successful or not; the second runs on a
            // network problem and only shows an icon, leaving this popup open.
            PendingAction pendingAction = HttpMessageManager.SendHttpMessage(msg, response =>
            {
                if (response.Result)
                {
                    // On success this popup stays on the stack beneath the finish screen and is
                    // removed only from the finish screen's close callback.
                    StartCoroutine(ScreenStack.Instance.PushScreenNew<HeroLevelUpFinishScreen>("Screens/HeroLevelUpFinishScreen/Screen", screen =>
                    {
                        screen.Setup(response.UpgradedHero.OccupationName, response.UpgradedHero.Tier, _newLevel, () =>
                        {
                            ScreenStack.Instance.RemoveScreen(this);
                            if (_heroLevelUpSuccessHandler != null)
                                _heroLevelUpSuccessHandler(response);
                        });
                    }));
                }
                else
                {
                    // A failed result logs the server's message and shows a generic popup; this
                    // popup remains open.
                    UnityEngine.Debug.LogError(response.ErrorMessage);
                    ScreenStack.Instance.PopupNoCloseButton("Hero Level Up Failed!", "OK");
                }
            }, (s, s1) =>
            {
                NetworkProblemIcon.Create("Menu", "Common/Controls/NetworkProblemIcon");
            });

            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }

        /// <summary>
        /// Removes this popup and its parent, then opens shop sub-panel 2 on the tab matching the
        /// shortage.
        /// </summary>
        private void OnButtonGoToShopClicked()
        {
            ScreenStack.Instance.RemoveScreen(this);
            ScreenStack.Instance.RemoveScreen(_parentPopup);

            // When both gold and cards are short, gold wins and the resources tab is opened.
            if (_notEnoughGold)
            {
                var onlineShopPanel = MainScreen.Instance.GetSubPanel<OnlineShopPanel>(2);
                onlineShopPanel.ResourcesToggle.isOn = true;
                MainScreen.Instance.FocusOnSubPanel(2);
            }
            else if (_notEnoughHeroCards)
            {
                var onlineShopPanel = MainScreen.Instance.GetSubPanel<OnlineShopPanel>(2);
                onlineShopPanel.HeroCardPackToggle.isOn = true;
                MainScreen.Instance.FocusOnSubPanel(2);
            }
        }

        /// <summary>
        /// heroData must be a UserHeroData; the as casts give null otherwise and reading HeroId or
        /// Experience would throw.
        /// </summary>
        public void Setup(HeroData heroData, Action<UpgradeHeroCardMessage.ResponseData> heroLevelUpFinishedHandler, HeroDetailsPopup parentPopup)
        {
            _parentPopup = parentPopup;
            _heroId = (heroData as UserHeroData).HeroId;
            _heroLevelUpSuccessHandler = heroLevelUpFinishedHandler;


            var heroCard = ResourceManager.InstantiateRectTransformPrefab("Menu", "Common/Controls/HeroCardUICommon", HeroCardAnchor);
            heroCard.GetComponent<HeroCardUICommon>().Setup(heroData.OccupationName, -1, heroData.Tier, false, false, false, false, false);


            var heroLevel = heroData.HeroLevel;
            var fromHeroAttributes = HeroFactory.Instance.GetHeroAttributes(heroData.OccupationName, heroLevel, heroData.Tier);
            // Attributes for the current and next level, compared row by row below.
            var toHeroAttributes = HeroFactory.Instance.GetHeroAttributes(heroData.OccupationName, heroLevel + 1, heroData.Tier);


            FromLevelText.text = LanguageManager.Instance.SafeFormat("UI.Common.HeroLevelLong", heroLevel);
            ToLevelText.text = LanguageManager.Instance.SafeFormat("UI.Common.HeroLevelLong", heroLevel + 1);
            _newLevel = heroLevel + 1;

            // A row is shown when the value changes in either direction and is hidden, through the
            // text's parent object, when it stays the same.
            if (fromHeroAttributes.MaxHealth != toHeroAttributes.MaxHealth)
            {
                FromHpText.text = fromHeroAttributes.MaxHealth.ToString();
                ToHpText.text = toHeroAttributes.MaxHealth.ToString();
            }
            else FromHpText.transform.parent.gameObject.SetActive(false);

            if (fromHeroAttributes.MajorAttack != toHeroAttributes.MajorAttack)
            {
                FromMajorAttackText.text = fromHeroAttributes.MajorAttack.ToString();
                ToMajorAttackText.text = toHeroAttributes.MajorAttack.ToString();
            }
            else FromMajorAttackText.transform.parent.gameObject.SetActive(false);

            if (fromHeroAttributes.SecondaryAttack != toHeroAttributes.SecondaryAttack)
            {
                FromMinorAttackText.text = fromHeroAttributes.SecondaryAttack.ToString();
                ToMinorAttackText.text = toHeroAttributes.SecondaryAttack.ToString();
            }
            else FromMinorAttackText.transform.parent.gameObject.SetActive(false);

            if (fromHeroAttributes.CriticalHitChance != toHeroAttributes.CriticalHitChance)
            {
                FromCriticalChanceText.text = string.Format("{0}%", fromHeroAttributes.CriticalHitChance);
                ToCriticalChanceText.text = string.Format("{0}%", toHeroAttributes.CriticalHitChance);
            }
            else FromCriticalChanceText.transform.parent.gameObject.SetActive(false);

            var reqGold = HeroConstants.GetHeroLevelUpRequiredGold(heroData.HeroLevel);
            // Cards needed for this level are the experience gap between the two levels; if level
            // costs 10 and next level 30 with Experience 18, reqCardCount is 20 and cardCount is
            // 8.
            var reqCardCount = UserHeroExperienceManager.Instance.GetRequiredExpForLevel(heroLevel + 1) -
                               UserHeroExperienceManager.Instance.GetRequiredExpForLevel(heroLevel);
            var currentLevelCardExp = UserHeroExperienceManager.Instance.GetRequiredExpForLevel(heroLevel);
            var cardCount = (heroData as UserHeroData).Experience - currentLevelCardExp;

            // With 300 gold and a cost of 500 the text reads "300/500" plus the gold sprite tag in
            // ErrorColor; otherwise it shows just the cost in OriginalTextColor.
            _notEnoughGold = reqGold > ClientUserDataManager.Instance.UserData.InventoryData.Gold;
            RequiredGoldText.text = _notEnoughGold ? 
                string.Format("{0}/{1} {2}", ClientUserDataManager.Instance.UserData.InventoryData.Gold, reqGold, InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Gold)) 
                : string.Format("{0} {1}", reqGold, InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Gold));
            RequiredGoldText.color = _notEnoughGold ? ErrorColor : OriginalTextColor;

            // Equivalent to cardCount < reqCardCount; in the example above 30 > 18, so the text
            // reads "8/20" plus the card sprite tag.
            _notEnoughHeroCards = UserHeroExperienceManager.Instance.GetRequiredExpForLevel(heroLevel + 1) > (heroData as UserHeroData).Experience;
            RequiredHeroCardsText.text = _notEnoughHeroCards ?
                string.Format("{0}/{1} {2}", cardCount, reqCardCount, InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.HeroCard))
                : string.Format("{0} {1}", reqCardCount, InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.HeroCard));
            RequiredHeroCardsText.color = _notEnoughHeroCards ? ErrorColor : OriginalTextColor;


            // Short of either resource leaves OK-left and Go To Shop visible; otherwise Level Up
            // and Cancel remain. ButtonOkMiddle is hidden in both branches.
            if (_notEnoughGold || _notEnoughHeroCards)
            {
                ButtonLevelUp.gameObject.SetActive(false);
                ButtonCancel.gameObject.SetActive(false);
                ButtonOkMiddle.gameObject.SetActive(false);
            }
            else
            {
                ButtonOkLeft.gameObject.SetActive(false);
                ButtonGoToShop.gameObject.SetActive(false);
                ButtonOkMiddle.gameObject.SetActive(false);
            }
        }
    }
}
