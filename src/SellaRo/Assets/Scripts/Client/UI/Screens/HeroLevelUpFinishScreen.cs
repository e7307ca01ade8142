/*
 * Shows the result of a hero level-up. Setup fills the old and new level and attribute texts for
 * levels toLevel-1 and toLevel, and hides each attribute panel whose value did not rise. Start
 * plays a sound, locks ButtonOk and starts VisualFlow. VisualFlow plays the level animation, then
 * each still-active attribute panel in turn, waiting on flags that animation callbacks set, and
 * unlocks ButtonOk only after the last one. Close removes the screen, calls OnClosed and may open
 * a tutorial based on _toLevel and the user's hero inventory.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Client.Common.Helpers;
using SellaRo.Assets.Scripts.Client.Common;
using Assets.Scripts.Client.GamePlay.Configs;
using SellaRo.Assets.Scripts.Common;
using Common.Assets.Scripts.Common;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using TMPro;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    internal class HeroLevelUpFinishScreen : ScreenLogic
    {
        public GameObject HeroCardAnchor;
        public TMP_Text HeroOccupation;
        public GameObject ParticleParent;
        public TMP_Text LevelText;
        public TMP_Text LevelTextNew;
        public TMP_Text HpText;
        public TMP_Text HpTextNew;
        public TMP_Text MajorAttackText;
        public TMP_Text MajorAttackTextNew;
        public TMP_Text MinorAttackText;
        public TMP_Text MinorAttackTextNew;
        public TMP_Text CriticalChanceText;
        public TMP_Text CriticalChanceTextNew;
        public Animator LevelTextPanel;
        public Animator HpPanel;
        public Animator MajorAttackPanel;
        public Animator MinorAttackPanel;
        public Animator CriticalChancePanel;
        public Button ButtonOk;


        /// <summary>
        /// Static, so it is shared by every instance; Close resets it to false after showing the
        /// close-popup tutorial, so one setting yields one display.
        /// </summary>
        public static bool ShowTutorialAfterClose = false;

        /// <summary>
        /// Seconds VisualFlow waits before enabling LevelTextPanel.
        /// </summary>
        public float DelayBeforeLevelTextAnimation = 0.8f;
        /// <summary>
        /// Seconds VisualFlow waits between the level animation's finish callback and the first
        /// attribute panel.
        /// </summary>
        public float DelayBeforeAttributeAnimationsStart = 0.5f;


        /// <summary>
        /// Invoked by Close after the screen has been removed from ScreenStack; Setup overwrites it
        /// with its onClosed argument.
        /// </summary>
        public Action OnClosed;

        private int _toLevel;
        private HeroTierColors _colors;
        /// <summary>
        /// Set by OnLevelIncreaseFinished and polled every frame by VisualFlow.
        /// </summary>
        private bool _levelIncreaseFinished;
        /// <summary>
        /// One flag shared by all four attribute panels; VisualFlow resets it before each panel,
        /// because otherwise a later panel's wait would end at once on the previous panel's true
        /// value.
        /// </summary>
        private bool _attributeIncreaseFinished;


        private void Start()
        {
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "HeroLevelUp");
            ButtonOk.onClick.AddListener(Close);
            // Kept non-interactable until VisualFlow reaches its end, so the OK button cannot
            // close the screen mid-animation.
            ButtonOk.interactable = false;
            StartCoroutine(VisualFlow());
        }

        private void Close()
        {
            // The screen is removed before OnClosed runs, so a callback that pushes or removes
            // other screens sees this one already gone.
            ScreenStack.Instance.RemoveScreen(this);
            if (OnClosed != null)
                OnClosed();
            if (ShowTutorialAfterClose)
            {
                ShowTutorialAfterClose = false;
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialHeroLevelUp_ClosePopup);
            }

            // Tutorial ability level up
            if (_toLevel == HeroConstants.HeroSkillUpgradeRequireLevelMap[0, 1])
            {
                // Counts inventory heroes at or above the level read from
                // HeroSkillUpgradeRequireLevelMap[0, 1]; heroCount == 1 limits this tutorial to
                // when exactly one hero has reached it.
                var heroCount = ClientUserDataManager.Instance.UserData.InventoryHeroes.Count(h => h.HeroLevel >= HeroConstants.HeroSkillUpgradeRequireLevelMap[0, 1]);
                if (heroCount == 1 && !TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialAbilityLevelUp_ClickAbilityPanel))
                {
                    TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialAbilityLevelUp_ClickAbilityPanel);
                    // Returning here keeps the tier-up tutorial below from also being displayed on
                    // the same close.
                    return;
                }

            }

            // Tutorial Tier up to common
            if (_toLevel == HeroConstants.HeroTierUpLevelMap[HeroTier.Common])
            {
                var heroCount = ClientUserDataManager.Instance.UserData.InventoryHeroes.Count(h => h.HeroLevel >= HeroConstants.HeroTierUpLevelMap[HeroTier.Common]);
                if (heroCount == 1 && !TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialHeroTierUp_ClickUpgradeTierButton))
                {
                    TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialHeroTierUp_ClickUpgradeTierButton);
                }
            }
        }

        /// <summary>
        /// Must run before VisualFlow reads the panels' active states after its first delay, since
        /// the hiding done here decides which attribute animations play.
        /// </summary>
        public void Setup(string occupationName, HeroTier tier, int toLevel, Action onClosed)
        {
            // Converts the campaign race and level order into a total level order for the
            // analytics event.
            var currentLevelOrder = GamePlayConfigManager.Instance.GetTotalLevelOrder(ClientUserDataManager.Instance.UserData.Campaign.Race, ClientUserDataManager.Instance.UserData.Campaign.LevelOrder);
            AnalyticsEventHelper.HeroLevelUp(occupationName, toLevel, ClientUserDataManager.Instance.UserData.Campaign.Race, currentLevelOrder);

            _colors = GetComponent<HeroTierColors>();
            _toLevel = toLevel;

            var heroOccupation = HeroFactory.Instance.GetHeroOccupation(occupationName);

            HeroOccupation.text = LanguageManager.Instance.GetTextValue(heroOccupation.ClientDisplayName);

            // Put hero card to anchor
            var heroCard = ResourceManager.InstantiateRectTransformPrefab("Menu", "Common/Controls/HeroCardUICommon", HeroCardAnchor);
            heroCard.GetComponent<HeroCardUICommon>().Setup(occupationName, -1, tier, false, false, false, false, false);

            // Attributes are read for the level before and after the increase; for toLevel 5 these
            // are levels 4 and 5, and LevelText shows "4" while LevelTextNew shows "5".
            var fromAtts = HeroFactory.Instance.GetHeroAttributes(occupationName, toLevel - 1, tier);
            var toAtts = HeroFactory.Instance.GetHeroAttributes(occupationName, toLevel, tier);

            LevelText.text = (toLevel - 1).ToString();
            LevelTextNew.text = toLevel.ToString();
            HpText.text = fromAtts.MaxHealth.ToString();
            MajorAttackText.text = fromAtts.MajorAttack.ToString();
            MinorAttackText.text = fromAtts.SecondaryAttack.ToString();
            // The chance is shown with a percent sign, so 5 becomes "5%".
            CriticalChanceText.text = fromAtts.CriticalHitChance + "%";

            // A panel stays visible only when the new value is strictly greater; an equal or lower
            // value hides it and VisualFlow skips its animation.
            if (toAtts.MaxHealth > fromAtts.MaxHealth)
            {
                HpTextNew.text = toAtts.MaxHealth.ToString();
            }
            else HpPanel.gameObject.SetActive(false);

            if (toAtts.MajorAttack > fromAtts.MajorAttack)
            {
                MajorAttackTextNew.text = toAtts.MajorAttack.ToString();
            }
            else MajorAttackPanel.gameObject.SetActive(false);

            if (toAtts.SecondaryAttack > fromAtts.SecondaryAttack)
            {
                MinorAttackTextNew.text = toAtts.SecondaryAttack.ToString();
            }
            else MinorAttackPanel.gameObject.SetActive(false);

            if (toAtts.CriticalHitChance > fromAtts.CriticalHitChance)
            {
                CriticalChanceTextNew.text = toAtts.CriticalHitChance + "%";
            }
            else CriticalChancePanel.gameObject.SetActive(false);

            OnClosed = onClosed;
        }

        /// <summary>
        /// Runs the reveal sequence: delay, level animation, delay, then HP, major attack, minor
        /// attack and critical chance panels one after another, each only if still active.
        /// </summary>
        private IEnumerator VisualFlow()
        {
            yield return new WaitForSeconds(DelayBeforeLevelTextAnimation);
            LevelTextPanel.enabled = true;
            // Both callbacks are registered on the "LevelIncrease" animation of LevelTextPanel:
            // one sets the finish flag, the other plays the level sound.
            AnimationEventHandler.RegisterAnimationEvent(LevelTextPanel, "LevelIncrease", 1f, OnLevelIncreaseFinished);
            AnimationEventHandler.RegisterAnimationEvent(LevelTextPanel, "LevelIncrease", 0.6666667f, PlayLevelIncreaseSfx);
            // Polls once per frame; if the finish callback never fires, the coroutine never
            // proceeds and ButtonOk stays non-interactable.
            while (!_levelIncreaseFinished)
            {
                yield return null;
            }

            yield return new WaitForSeconds(DelayBeforeAttributeAnimationsStart);

            // activeInHierarchy reflects the SetActive(false) done in Setup, so panels without an
            // increase are skipped.
            if (HpPanel.gameObject.activeInHierarchy)
            {
                _attributeIncreaseFinished = false;
                HpPanel.enabled = true;
                AnimationEventHandler.RegisterAnimationEvent(HpPanel, "AttributeIncrease", 1f, OnAttributeIncreaseFinished);
                AnimationEventHandler.RegisterAnimationEvent(HpPanel, "AttributeIncrease", 0.6666667f, PlayAttributeIncreaseSfx);
                while (!_attributeIncreaseFinished)
                {
                    yield return null;
                }
            }

            if (MajorAttackPanel.gameObject.activeInHierarchy)
            {
                _attributeIncreaseFinished = false;
                MajorAttackPanel.enabled = true;
                AnimationEventHandler.RegisterAnimationEvent(MajorAttackPanel, "AttributeIncrease", 1f, OnAttributeIncreaseFinished);
                AnimationEventHandler.RegisterAnimationEvent(MajorAttackPanel, "AttributeIncrease", 0.6666667f, PlayAttributeIncreaseSfx);
                while (!_attributeIncreaseFinished)
                {
                    yield return null;
                }
            }

            if (MinorAttackPanel.gameObject.activeInHierarchy)
            {
                _attributeIncreaseFinished = false;
                MinorAttackPanel.enabled = true;
                AnimationEventHandler.RegisterAnimationEvent(MinorAttackPanel, "AttributeIncrease", 1f, OnAttributeIncreaseFinished);
                AnimationEventHandler.RegisterAnimationEvent(MinorAttackPanel, "AttributeIncrease", 0.6666667f, PlayAttributeIncreaseSfx);
                while (!_attributeIncreaseFinished)
                {
                    yield return null;
                }
            }

            if (CriticalChancePanel.gameObject.activeInHierarchy)
            {
                _attributeIncreaseFinished = false;
                CriticalChancePanel.enabled = true;
                AnimationEventHandler.RegisterAnimationEvent(CriticalChancePanel, "AttributeIncrease", 1f, OnAttributeIncreaseFinished);
                AnimationEventHandler.RegisterAnimationEvent(CriticalChancePanel, "AttributeIncrease", 0.6666667f, PlayAttributeIncreaseSfx);
                while (!_attributeIncreaseFinished)
                {
                    yield return null;
                }
            }

            // Reached only after every active panel has reported its finish callback.
            ButtonOk.interactable = true;
        }


        private void PlayAttributeIncreaseSfx()
        {
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "ItemRewarded");
        }

        private void PlayLevelIncreaseSfx()
        {
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "LevelTierNumber");
        }

        private void OnAttributeIncreaseFinished()
        {
            _attributeIncreaseFinished = true;
        }

        private void OnLevelIncreaseFinished()
        {
            _levelIncreaseFinished = true;
        }

    }
}
