/*
 * Fills one ability row of a hero screen and handles taps and upgrade effects on it. Setup finds
 * the occupation's slot for the ability index, picks the ability entry for the hero's stored
 * level, and fills the icon, title, cost and description from the battle or passive config. A tap
 * either shows a popup explaining why nothing can be done or opens UpgradeHeroAbilityPopup,
 * passing on the handler that Setup stored. The "SkillUpgrade" animation events registered in
 * Start call back through delegates that PlayUpgradeSuccessAnimation stores, and two coroutines
 * fade an overlay's alpha in and out. The static CanUpgrade and CanAbilityUpgrade check upgrade
 * rules without needing an instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Assets.Scripts.Client.UI.BasicControls;
using Assets.Scripts.Client.UI.Screens;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.Common.Helpers;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Scripts.Client.UI.Screens;
using LoopType = iTween.LoopType;

namespace SellaRo.Assets.Scripts.Client.UI.Common
{
    public class HeroAbilityPanel : MonoBehaviour, IPointerDownHandler
    {
        public Image AbilityIcon;
        public Image AbilityIconBackground;
        public TMP_Text AbilityTitle;
        public TMP_Text EnergyRequired;
        public Image ElementIcon;
        public TMP_Text AbilityDescription;
        public Image UpgradeIcon;
        public MyButton EntirePanelButton;

        public Image UpgradeAnimation;
        public Animator AbilityUpgradeSuccessAnimator;
        public TMP_Text Max;

        /// <summary>
        /// Zero-based slot index, used for both occupation.AbilitySlots and heroData.AbilityLevels.
        /// </summary>
        private int _abilityIndex;
        /// <summary>
        /// Stays 0 unless Setup receives a UserHeroData.
        /// </summary>
        private long _heroId = 0;
        private HeroData _heroData;
        /// <summary>
        /// Cached by Setup from the static CanUpgrade, and decides whether UpgradeIcon is shown.
        /// </summary>
        private bool _canUpgrade;
        private bool _inGamePlay;
        private bool _undiscovered;

        /// <summary>
        /// Not invoked here; Setup stores it and OnEntirePanelClicked hands it to
        /// UpgradeHeroAbilityPopup.Setup.
        /// </summary>
        private Action<UpgradeHeroAbilityMessage.ResponseData, int> _heroAbilityUpgraded;
        /// <summary>
        /// Both callbacks stay null until PlayUpgradeSuccessAnimation assigns them, which is why
        /// the animation-event wrappers check for null.
        /// </summary>
        private Action _refreshAbilityPanel;
        private Action _onAnimationFinished;

        private void Start()
        {
            EntirePanelButton.onClick.AddListener(OnEntirePanelClicked);
            // Two events on the same "SkillUpgrade" clip: the one at 0.5 refreshes the panel
            // partway through and the one at 1 reports the end.
            AnimationEventHandler.RegisterAnimationEvent(AbilityUpgradeSuccessAnimator, "SkillUpgrade", 0.5f,
                RefreshAbilityPanel);
            AnimationEventHandler.RegisterAnimationEvent(AbilityUpgradeSuccessAnimator, "SkillUpgrade", 1f,
                OnAnimationFinished);
        }

        /// <summary>
        /// Animation events can fire before PlayUpgradeSuccessAnimation has stored a callback, so a
        /// null delegate is skipped.
        /// </summary>
        private void RefreshAbilityPanel()
        {
            if (_refreshAbilityPanel != null)
            {
                _refreshAbilityPanel();
            }
        }
        
        private void OnAnimationFinished()
        {
            if(_onAnimationFinished != null)
                _onAnimationFinished();
        }

        public void Setup(HeroData heroData, int abilityIndex, List<UnitBuff> buffs, bool isInFrontRow, bool inGamePlay, bool undiscovered, Action<UpgradeHeroAbilityMessage.ResponseData, int> heroAbilityUpgradedHandler)
        {
            _heroData = heroData;
            _abilityIndex = abilityIndex;
            _heroAbilityUpgraded = heroAbilityUpgradedHandler;
            _inGamePlay = inGamePlay;
            _undiscovered = undiscovered;

            if (heroData is UserHeroData)
            {
                _heroId = (heroData as UserHeroData).HeroId;
            }
            
            HeroAttributes heroAttributes = HeroFactory.Instance.GetHeroAttributes(heroData.OccupationName, heroData.HeroLevel, heroData.Tier);
            List<string> abilityNames = HeroFactory.Instance.GetHeroAbilityNames(heroData);

            HeroOccupation occupation = HeroFactory.Instance.OccupationMap[heroData.OccupationName];
            // Hides the row when the occupation has no slot at this index or the slot has no
            // abilities. For example, with 3 slots, index 3 is hidden before AbilityLevels or
            // AbilitySlots get indexed.
            if (abilityIndex >= occupation.AbilitySlots.Count || 
                occupation.AbilitySlots[abilityIndex].Abilities.Count == 0)
            {
                gameObject.SetActive(false);
                return;
            }

            // CanUpgrade indexes AbilityLevels and AbilitySlots with abilityIndex, so it runs once
            // the slot is known to exist.
            _canUpgrade = CanUpgrade(heroData, abilityIndex);
            UpgradeIcon.gameObject.SetActive(_canUpgrade);

            // undiscovered state only applies if you are not higher tier
            EntirePanelButton.VisuallyDisable(abilityIndex >= (int)heroData.Tier && !_undiscovered);
            
            // ability level starts from 1, but we use index 0 for all our data structures
            int abilityLevel = heroData.AbilityLevels[abilityIndex] - 1;           
            // The zero-based level is 2 when the stored level is 3, and only then is the "Max"
            // label shown.
            Max.gameObject.SetActive(abilityLevel == 2);
            
            // The slot's Abilities list holds one entry per level, so stored level 2 picks
            // Abilities[1].
            HeroData.AbilityData abilityData = occupation.AbilitySlots[abilityIndex].Abilities[abilityLevel];

            if (!abilityData.IsPassiveAbility)
            {
                BattleAbilityConfiguration abilityConfig =
                    HeroFactory.Instance.GetBattleAbilityConfig(abilityData.AbilityName);
                
                ElementIcon.gameObject.SetActive(true);
                // Monsters show a countdown sprite and the config's ChargeTurnCount. Heroes show
                // their element gem and the RequiredEnergy.
                if (occupation.IsMonster)
                {
                    ElementIcon.sprite = ResourceManager.LoadAsset<Sprite>("UICommon", "Textures/CountDown");
                    EnergyRequired.gameObject.SetActive(true);
                    EnergyRequired.text = abilityConfig.ChargeTurnCount.ToString();
                }
                else
                {
                    Sprite[] elements =
                        ResourceManager.LoadSubAssets<Sprite>("UICommon", "Textures/GemsOnCardUI");
                    // First throws if no sub-sprite in GemsOnCardUI is named after the
                    // occupation's Element value.
                    ElementIcon.sprite = elements.First(s => s.name == occupation.Element.ToString());
                    EnergyRequired.gameObject.SetActive(true);
                    EnergyRequired.text = abilityConfig.RequiredEnergy.ToString();
                }

                string iconName = HeroFactory.Instance.GetBattleAbilityConfig(abilityData.AbilityName).IconName;
                
                
                
                // The ?? fallback to Default_n only takes effect when LoadAsset returns null for
                // the named icon.
                AbilityIcon.sprite = ResourceManager.LoadAsset<Sprite>("GlobalCommon", string.Format("Textures/AbilityIcons/{0}_n", iconName))
                                     ?? ResourceManager.LoadAsset<Sprite>("GlobalCommon", "Textures/AbilityIcons/Default_n");

                // The suffix helper expects the one-based level, so zero-based 1 becomes " II".
                AbilityTitle.text = LanguageManager.Instance.GetTextValue(abilityConfig.ClientDisplayName) + GetAbilityLevelSuffix(abilityLevel+1);

                string details = HeroAbility.GetDetailDescription(abilityConfig, heroAttributes,
                    abilityNames, buffs, isInFrontRow);
                // The detail text follows the general description after a space, and only when it
                // is not empty.
                AbilityDescription.text = string.IsNullOrEmpty(details)
                    ? abilityConfig.GeneralDescription
                    : abilityConfig.GeneralDescription + " " + details;
            }
            else
            {
                PassiveAbilityConfiguration abilityConfig =
                    HeroFactory.Instance.GetPassiveAbilityConfig(abilityData.AbilityName);
                string iconName = HeroFactory.Instance.GetPassiveAbilityConfig(abilityData.AbilityName).IconName;
                AbilityIcon.sprite = ResourceManager.LoadAsset<Sprite>("GlobalCommon", string.Format("Textures/PassiveAbilityIcons/{0}", iconName))
                                     ?? ResourceManager.LoadAsset<Sprite>("GlobalCommon", "Textures/PassiveAbilityIcons/Default");
                
                // Passive abilities have no element or energy cost, so both are hidden.
                ElementIcon.gameObject.SetActive(false);
                EnergyRequired.gameObject.SetActive(false);
                
                AbilityTitle.text = LanguageManager.Instance.GetTextValue(abilityConfig.ClientDisplayName) + GetAbilityLevelSuffix(abilityLevel+1);
                string details = HeroAbility.GetDetailDescription(abilityConfig, heroAttributes,
                    abilityNames, buffs, isInFrontRow);
                AbilityDescription.text = string.IsNullOrEmpty(details)
                    ? abilityConfig.GeneralDescription
                    : abilityConfig.GeneralDescription + " " + details;
            }          
        }

        /// <summary>
        /// Returns false for heroes that are not UserHeroData, for maxed levels, for slots at or
        /// above the tier, and for heroes below the required hero level. For example, with tier 2,
        /// index 1 and stored level 1 out of 3 abilities, the result is HeroLevel &gt;=
        /// HeroSkillUpgradeRequireLevelMap[1, 1].
        /// </summary>
        public static bool CanUpgrade(HeroData heroData, int abilityIndex)
        {
            if (!(heroData is UserHeroData)) return false;
            
            int heroAbilityLevel = heroData.AbilityLevels[abilityIndex];
            HeroOccupation occupation = HeroFactory.Instance.GetHeroOccupation(heroData.OccupationName);
            int maxAbilityLevel = occupation.AbilitySlots[abilityIndex].Abilities.Count;
            // The slot's ability count is the level cap, so a stored level of 3 in a 3-entry slot
            // cannot go higher.
            if (heroAbilityLevel >= maxAbilityLevel) return false;

            int currentTier = (int)heroData.Tier;
            // A slot unlocks only once the tier is greater than its index: tier 1 allows only
            // index 0.
            if (abilityIndex >= currentTier) return false;

            // The one-based current level is also the zero-based index of the next level, so it
            // selects the requirement for the next upgrade.
            int nextLevelRequirement =
                HeroConstants.HeroSkillUpgradeRequireLevelMap[abilityIndex, heroAbilityLevel];
            return nextLevelRequirement <= heroData.HeroLevel;
        }

        /// <summary>
        /// Returns true as soon as any slot of the occupation passes CanUpgrade, and stops checking
        /// there.
        /// </summary>
        public static bool CanAbilityUpgrade(HeroData heroData)
        {
            bool canUpgrade = false;
            HeroOccupation occupation = HeroFactory.Instance.GetHeroOccupation(heroData.OccupationName);
            for (int i = 0; i < occupation.AbilitySlots.Count; i++)
            {
                if (CanUpgrade(heroData, i))
                {
                    canUpgrade = true;
                    break;
                }
            }

            return canUpgrade;
        }

        /// <summary>
        /// Ignored during gameplay and for undiscovered abilities. Otherwise it handles, in order,
        /// a maxed level, a locked slot, and then an open upgrade.
        /// </summary>
        void OnEntirePanelClicked()
        {
            if (_inGamePlay || _undiscovered) return;

            int abilityLevel = _heroData.AbilityLevels[_abilityIndex];
            // Uses the stored one-based level, so MaxHeroAbilityLevel (3) means maxed.
            if (abilityLevel == GlobalCommon.MaxHeroAbilityLevel)
            {
                // The button stays non-interactable until the popup's OK callback turns it back
                // on, so repeated taps cannot stack popups.
                EntirePanelButton.interactable = false;
                ScreenStack.Instance.PopupNoCloseButton("This skill level is already maxed out.", "OK",
                    () => { EntirePanelButton.interactable = true; });
            }
            else if (EntirePanelButton.VisuallyDisabled)
            {
                EntirePanelButton.interactable = false;
                // The tier shown is index + 1, which matches the lock test index >= Tier: index 2
                // needs tier 3.
                ScreenStack.Instance.PopupNoCloseButton(string.Format("Upgrade your hero to Tier {0} to unlock this skill.", _abilityIndex+1), "OK",
                    () => { EntirePanelButton.interactable = true; });
            }
            else
            {
                // The popup gets the same hero data, index and handler, so the upgrade result goes
                // back to whoever called Setup.
                StartCoroutine(ScreenStack.Instance.PushScreenNew<UpgradeHeroAbilityPopup>("Screens/UpgradeHeroAbilityPopup/Screen",
                    popup =>
                {
                    popup.Setup(_heroData, _abilityIndex, _heroAbilityUpgraded);
                }, ScreenFade.FadeinTypes.ClassicPopup, true, true));
            }
        }

        /// <summary>
        /// The callbacks are stored before the trigger is set, so the "SkillUpgrade" events
        /// registered in Start find them when they fire.
        /// </summary>
        public void PlayUpgradeSuccessAnimation(Action refreshAbilityPanel, Action onAnimationFinished)
        {
            _refreshAbilityPanel = refreshAbilityPanel;
            _onAnimationFinished = onAnimationFinished;
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI,"SkillLevelUp");
            AbilityUpgradeSuccessAnimator.SetTrigger("SkillUpgradeSuccess");
        }

        /// <summary>
        /// Callers can yield on the returned Coroutine to wait for the 0.4-second fade-in of
        /// UpgradeAnimation.
        /// </summary>
        public Coroutine StartUpgradeSuccessAnimation()
        {
            return StartCoroutine(DoStartUpgradeSuccessAnimation());
        }

        /// <summary>
        /// This is the matching 0.1-second fade-out, from alpha 1 to 0.
        /// </summary>
        public Coroutine FinishUpgradeSuccessAnimation()
        {
            return StartCoroutine(DoFinishUpgradeSuccessAnimation());
        }

        private IEnumerator DoStartUpgradeSuccessAnimation()
        {
            bool finished = false;
            // Polls once per frame until iTween's completion callback sets the flag.
            ITweenHelper.ValueTo(gameObject, 0, 1, 0.4f, LoopType.none, iTween.EaseType.linear, SetUpgradeAnimationAlpha, () => { finished = true; });
            while (!finished)
            {
                yield return null;
            }
        }

        private IEnumerator DoFinishUpgradeSuccessAnimation()
        {
            bool finished = false;
            ITweenHelper.ValueTo(gameObject, 1, 0, 0.1f, LoopType.none, iTween.EaseType.linear, SetUpgradeAnimationAlpha, () => { finished = true; });
            while (!finished)
            {
                yield return null;
            }
        }
        
        /// <summary>
        /// Keeps the image's RGB and changes only alpha. If the image is not assigned, it logs a
        /// warning and does nothing.
        /// </summary>
        private void SetUpgradeAnimationAlpha(float alpha)
        {
            if (UpgradeAnimation == null)
            {
                Debug.LogWarning("UpgradeAnimation is null");
                return;
            }
            UpgradeAnimation.color = new Color(UpgradeAnimation.color.r, UpgradeAnimation.color.g, UpgradeAnimation.color.b, alpha);
        }

        #region IPointerDownHandler implementation

        public void OnPointerDown(PointerEventData eventData)
        {
        }

        #endregion
        
        /// <summary>
        /// Takes the one-based ability level. Values outside 1 to 3 get no suffix.
        /// </summary>
        private string GetAbilityLevelSuffix(int abilityLevel)
        {
            switch (abilityLevel)
            {
                case 1:
                    return " I";
                case 2:
                    return " II";
                case 3:
                    return " III";
                default:
                    return string.Empty;
            }
        }
    }
}
