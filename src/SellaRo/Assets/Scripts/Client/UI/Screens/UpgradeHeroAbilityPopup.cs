/*
 * Shows a popup that compares a hero ability's current level with its next level, checks the
 * hero-level and Mythril requirements, and sends the upgrade request to the server. Setup must run
 * first. It stores the hero id, the ability index and a callback, then fills the texts from
 * HeroFactory configurations and HeroConstants tables and chooses which buttons stay visible.
 * Start wires the buttons. The level-up button sends UpgradeHeroAbilityMessage with the stored
 * ids. On success it closes the popup and hands the response and ability index to the stored
 * callback. On failure it logs the error and shows a popup.
 */
using System;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Hero;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class UpgradeHeroAbilityPopup : ScreenLogic
    {
        public Image UnlockSkillIcon;

        public TMP_Text SkillName;
        public TMP_Text FromDescriptionText;
        public TMP_Text ToDescriptionText;
        public TMP_Text RequiredHeroLevelText;
        public TMP_Text RequiredMythrilText;
        public TMP_Text RequiredGoldText;
        public TMP_Text ResourceNotEnoughText;
        public TMP_Text MessageText;

        public GameObject MessagePanel;

        public Button ButtonOkMiddle;
        public Button ButtonOkLeft;
        public Button ButtonGoToShop;
        public Button ButtonCancel;
        public Button ButtonLevelUp;

        public Color ErrorColor;
        public Color OriginalTextColor;

        private long _heroId;
        private int _abilityIndex;

        /// <summary>
        /// Set by Setup and invoked only after the server reports success; it may be null, in which
        /// case nothing is notified.
        /// </summary>
        private Action<UpgradeHeroAbilityMessage.ResponseData, int> _heroAbilityUpgradedHandler;
        /// <summary>
        /// Written by Setup and read there again to pick the buttons and to decide whether the
        /// message panel is shown.
        /// </summary>
        private bool _notEnoughMythril = false;

        void Start()
        {
            ButtonOkMiddle.onClick.AddListener(Close);
            ButtonOkLeft.onClick.AddListener(Close);
            ButtonCancel.onClick.AddListener(Close);
            ButtonLevelUp.onClick.AddListener(OnButtonUpgradeClicked);
        }

        private void Close()
        {
            ScreenStack.Instance.RemoveScreen(this);
        }

        void OnButtonGoToShopClicked()
        {
            
        }

        void OnButtonUpgradeClicked()
        {
            UserData userData = ClientUserDataManager.Instance.UserData;
            UpgradeHeroAbilityMessage upgradeHeroAbilityMessage = new UpgradeHeroAbilityMessage(new UpgradeHeroAbilityMessage.RequestData()
            {
                UserId = userData.UserId,
                HeroId = _heroId,
                AbilityIndex = _abilityIndex
            });
            // The returned PendingAction is passed to LoadingCircle so the spinner follows this
            // request; the second lambda runs on a network problem instead of the response
            // handler.
            PendingAction pendingAction = HttpMessageManager.SendHttpMessage(upgradeHeroAbilityMessage,
               response =>
               {
                   if (response.Result)
                   {
                       // The popup is removed from the stack before the callback runs, so the
                       // callback works with this popup already gone.
                       ScreenStack.Instance.RemoveScreen(this);
                       if (_heroAbilityUpgradedHandler != null)
                       {
                           _heroAbilityUpgradedHandler(response, _abilityIndex);
                       }
                   }
                   else
                   {
                       Debug.LogError(response.ErrorMessage);
                       ScreenStack.Instance.PopupNoCloseButton("Upgrade Ability Failed!", "OK");
                   }
               }, (s, s1) => NetworkProblemIcon.Create("Menu", "Common/Controls/NetworkProblemIcon"));
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }

        public void Setup(HeroData heroData, int abilityIndex,
            Action<UpgradeHeroAbilityMessage.ResponseData, int> heroAbilityUpgradedHandler)
        {
            // heroData must actually be a UserHeroData, otherwise this cast throws
            // InvalidCastException.
            _heroId = ((UserHeroData) heroData).HeroId;
            _abilityIndex = abilityIndex;
            _heroAbilityUpgradedHandler = heroAbilityUpgradedHandler;

            HeroOccupation heroOccupation = HeroFactory.Instance.OccupationMap[heroData.OccupationName];
            // Rejects an index beyond the occupation's slots or a slot with no ability entries
            // before any Abilities list is indexed.
            if (abilityIndex >= heroOccupation.AbilitySlots.Count ||
                heroOccupation.AbilitySlots[abilityIndex].Abilities.Count == 0)
                throw new Exception("No such ability!");

            // Levels are 1-based against a 0-based list: at level 2 the current data is
            // Abilities[1] and the upgrade is Abilities[2], so the slot must hold an entry at
            // index currentLevel.
            int currentLevel = heroData.AbilityLevels[abilityIndex];

            HeroData.AbilityData abilityDataCurrent = heroOccupation.AbilitySlots[abilityIndex].Abilities[currentLevel - 1];
            HeroData.AbilityData abilityDataUpgrade = heroOccupation.AbilitySlots[abilityIndex].Abilities[currentLevel];

            // Passive icons use the configured IconName as is, while battle abilities append "_n";
            // the same passive flag picks the texture folder.
            string skillIconName = abilityDataCurrent.IsPassiveAbility ? HeroFactory.Instance.GetPassiveAbilityConfig(abilityDataCurrent.AbilityName).IconName : HeroFactory.Instance.GetBattleAbilityConfig(abilityDataCurrent.AbilityName).IconName + "_n";
            UnlockSkillIcon.sprite = ResourceManager.LoadAsset<Sprite>(
                    "GlobalCommon",
                    $"Textures/{(abilityDataCurrent.IsPassiveAbility ? "PassiveAbilityIcons" : "AbilityIcons")}/{skillIconName}");

            HeroAbilityConfiguration abilityConfigurationCurrent, abilityConfigurationUpgrade;

            // Both configurations are looked up by the current ability's passive flag, so the next
            // level is read as the same kind of ability.
            if (abilityDataCurrent.IsPassiveAbility)
            {
                abilityConfigurationCurrent = HeroFactory.Instance.GetPassiveAbilityConfig(abilityDataCurrent.AbilityName);
                abilityConfigurationUpgrade = HeroFactory.Instance.GetPassiveAbilityConfig(abilityDataUpgrade.AbilityName);
            }
            else
            {
                abilityConfigurationCurrent = HeroFactory.Instance.GetBattleAbilityConfig(abilityDataCurrent.AbilityName);
                abilityConfigurationUpgrade = HeroFactory.Instance.GetBattleAbilityConfig(abilityDataUpgrade.AbilityName);
            }

            // Both descriptions use the same hero attributes, ability names and an empty buff
            // list, so only the ability configuration differs between the two texts.
            var heroAttributes = HeroFactory.Instance.GetHeroAttributes(heroData.OccupationName, heroData.HeroLevel, heroData.Tier);

            var abilityNames = HeroFactory.Instance.GetHeroAbilityNames(heroData);

            string currentDescription = HeroAbility.GetDetailDescription(abilityConfigurationCurrent,
                heroAttributes, 
                abilityNames, 
                new System.Collections.Generic.List<global::Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.UnitBuff>(), 
                false);

            string upgradeDescription = HeroAbility.GetDetailDescription(abilityConfigurationUpgrade,
                heroAttributes,
                abilityNames,
                new System.Collections.Generic.List<global::Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.UnitBuff>(),
                false);

            FromDescriptionText.text = string.Format("Level {0}\n{1} {2}", 
                currentLevel, 
                abilityConfigurationCurrent.GeneralDescription, 
                currentDescription);

            ToDescriptionText.text = string.Format("Level {0}\n{1} {2}",
                currentLevel + 1,
                abilityConfigurationUpgrade.GeneralDescription,
                upgradeDescription);

            SkillName.text = SmartLocalization.LanguageManager.Instance.GetTextValue(abilityConfigurationCurrent.ClientDisplayName);

            // The level table is indexed with currentLevel, but the Mythril table below uses
            // currentLevel - 1: at level 1 the level requirement comes from column 1 and the
            // Mythril cost from column 0.
            int requiredHeroLevel = HeroConstants.HeroSkillUpgradeRequireLevelMap[_abilityIndex, currentLevel];
            bool notEnoughHeroLevel = requiredHeroLevel > heroData.HeroLevel;

            RequiredHeroLevelText.text = requiredHeroLevel.ToString();
            RequiredHeroLevelText.color = notEnoughHeroLevel ? ErrorColor : OriginalTextColor;

            short requiredMythril = HeroConstants.AbilityUpgradeMythrilRequirements[abilityIndex, currentLevel - 1];
            _notEnoughMythril = ClientUserDataManager.Instance.UserData.InventoryData.Mythril < requiredMythril;
            // When short, shows what the player holds over what is needed, e.g. 3/10 with the
            // Mythril icon; otherwise it shows only the cost, e.g. 10 with the icon.
            RequiredMythrilText.text = _notEnoughMythril ? string.Format("{0}/{1} {2}", 
                ClientUserDataManager.Instance.UserData.InventoryData.Mythril,
                requiredMythril, 
                InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Mythril)) 
                : string.Format("{0} {1}", requiredMythril, InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Mythril));
            RequiredMythrilText.color = _notEnoughMythril ? ErrorColor : OriginalTextColor;

            // Hero level too low: OkLeft, GoToShop, LevelUp and Cancel are hidden, and the level
            // check wins even if Mythril is also short.
            if (notEnoughHeroLevel)
            {
                ButtonOkLeft.gameObject.SetActive(false);
                ButtonGoToShop.gameObject.SetActive(false);
                ButtonLevelUp.gameObject.SetActive(false);
                ButtonCancel.gameObject.SetActive(false);
            }
            else if (_notEnoughMythril)
            {
                ButtonOkLeft.gameObject.SetActive(false);
                ButtonLevelUp.gameObject.SetActive(false);
                ButtonCancel.gameObject.SetActive(false);
                ButtonGoToShop.gameObject.SetActive(false);
                ButtonOkMiddle.gameObject.SetActive(true);
            }
            else
            {
                ButtonOkLeft.gameObject.SetActive(false);
                ButtonGoToShop.gameObject.SetActive(false);
                ButtonOkMiddle.gameObject.SetActive(false);
            }

            // The panel is only ever switched on here, never off, and it depends solely on the
            // Mythril check.
            if (_notEnoughMythril)
            {
                MessagePanel.SetActive(true);
                MessageText.text = "Get more Mythrils by completing levels with 3 stars.";
            }
        }
    }
}
