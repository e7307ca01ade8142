/*
 * Shows the result of a finished hero tier-up. Setup fills in the hero card, the old and new tier
 * numbers, the old and new attribute values and the ability unlocked at the new tier. It also
 * stores the callback to run on close. When Unity calls Start, the screen plays a sound, locks the
 * OK button and starts VisualFlow. VisualFlow is a coroutine that animates the tier panel, then
 * each active attribute panel in turn, then the unlock-skill panel, and finally enables OK. Each
 * step waits on a flag set by a callback registered on that panel's animation clip, so the panels
 * play strictly one after another, and pressing OK removes the screen before invoking the stored
 * callback.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.GamePlay.Configs;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.Common.Helpers;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
	public class HeroTierUpFinishScreen : ScreenLogic
	{
		public GameObject HeroCardAnchor;

		public TMP_Text HeroOccupation;
		public Image UnlockSkillIcon;
		public GameObject ParticleParent;

		//Tier
		public TMP_Text TierText;
		public TMP_Text TierTextNew;
		//Health
		public TMP_Text HpText;
		public TMP_Text HpTextNew;
		//Major Attack
		public TMP_Text MajorAttackText;
		public TMP_Text MajorAttackTextNew;
		//Minor Attack
		public TMP_Text MinorAttackText;
		public TMP_Text MinorAttackTextNew;
		//Critical Chance
		public TMP_Text CriticalChanceText;
		public TMP_Text CriticalChanceTextNew;

		public TMP_Text UnlockSkillName;

		public Animator TierTextPanel;
		public Animator HpPanel;
		public Animator MajorAttackPanel;
		public Animator MinorAttackPanel;
		public Animator CriticalChancePanel;
		public Animator UnlockSkillPanel;

		public Button ButtonOk;

		/// <summary>
		/// Set by Setup from its onClosed argument and invoked by Close after the screen has been
		/// removed. It may be null, in which case closing only removes the screen.
		/// </summary>
		public System.Action OnClosed;

		/// <summary>
		/// Seconds VisualFlow waits before starting the tier animation. The next field is the pause
		/// between the tier animation finishing and the first attribute panel starting.
		/// </summary>
		public float DelayBeforeLevelTextAnimation = 0.8f;
		public float DelayBeforeAttributeAnimationsStart = 0.5f;

		private HeroTierColors _colors;

		/// <summary>
		/// Completion flags polled by VisualFlow, each set true by the matching On...Finished
		/// callback registered on an animation clip. The attribute flag is shared by all four
		/// attribute panels and is cleared before each one starts.
		/// </summary>
		private bool _levelIncreaseFinished;
		private bool _attributeIncreaseFinished;
		private bool _unlockSkillFinished;

		#region Engine events

		/// <summary>
		/// OK is disabled before the coroutine starts, so the screen cannot be closed until
		/// VisualFlow reaches its last step. The listener is added only here, so each click runs
		/// Close once.
		/// </summary>
		void Start()
		{
			SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "HeroLevelUp", 1.0f, false);
			ButtonOk.onClick.AddListener(Close);
			ButtonOk.interactable = false;
			StartCoroutine(VisualFlow());
		}

		#endregion

		#region Actions

		/// <summary>
		/// The screen is removed before OnClosed runs, so the callback sees a stack without this
		/// screen. HeroTierUpPopup passes a callback that also removes the popup and forwards the
		/// server response.
		/// </summary>
		private void Close()
		{
			ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);

			if (OnClosed != null)
			{
				OnClosed();
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// toTier is the tier just reached, and the previous tier is derived as toTier - 1 for both
		/// the shown number and the old attributes. The tier-up is reported to analytics, tagged
		/// with the campaign's race and total level order, before any UI is built.
		/// </summary>
		public void Setup(string occupationName, HeroTier toTier, int level, System.Action onClosed)
		{
			// Converts the campaign's race plus its per-race level order into one overall level
			// index for the analytics event.
			int levelOrder = GamePlayConfigManager.Instance.GetTotalLevelOrder(ClientUserDataManager.Instance.UserData.Campaign.Race, ClientUserDataManager.Instance.UserData.Campaign.LevelOrder);
			AnalyticsEventHelper.HeroTierUp(occupationName, toTier, ClientUserDataManager.Instance.UserData.Campaign.Race, levelOrder);

			_colors = GetComponent<HeroTierColors>();

			HeroOccupation hero = HeroFactory.Instance.GetHeroOccupation(occupationName);
			HeroOccupation.text = LanguageManager.Instance.GetTextValue(hero.ClientDisplayName);

			// Creates the hero card prefab under HeroCardAnchor and shows it at the new tier.
			HeroCardUICommon heroCard = ResourceManager.InstantiateRectTransformPrefab("Menu", "Common/Controls/HeroCardUICommon", HeroCardAnchor, Vector2.zero).GetComponent<HeroCardUICommon>();
			heroCard.Setup(occupationName, -1, toTier, false, false, false, false, false);

			//set attribute values
			HeroAttributes oldHeroAttrs = HeroFactory.Instance.GetHeroAttributes(occupationName, level, toTier - 1);
			// Both attribute sets use the same hero level, so every difference shown comes from
			// the tier alone.
			HeroAttributes newHeroAttrs = HeroFactory.Instance.GetHeroAttributes(occupationName, level, toTier);

			// Tier numbers come from the enum's integer value, so reaching tier 3 shows 2 and then
			// 3.
			TierText.text          = ((int)toTier - 1).ToString();
			TierTextNew.text       = ((int)toTier).ToString();

			// The slot for the new tier sits at index toTier - 1; for example, toTier 3 reads slot
			// 2 and needs at least 3 slots. The Count check keeps the index in range, the Any
			// check skips an empty slot, and only the slot's first ability is shown.
			if (hero.AbilitySlots.Count >= (int)toTier && hero.AbilitySlots[(int)toTier - 1].Abilities.Any())
			{
				HeroData.AbilityData lockedAbility = hero.AbilitySlots[(int) toTier - 1].Abilities[0];
				// Battle ability icons are loaded with an _n suffix added to the configured name
				// and passive icons without it, and each kind comes from its own texture folder.
				string iconName = lockedAbility.IsPassiveAbility
					? HeroFactory.Instance.GetPassiveAbilityConfig(lockedAbility.AbilityName).IconName
					: HeroFactory.Instance.GetBattleAbilityConfig(lockedAbility.AbilityName).IconName + "_n";
				UnlockSkillIcon.sprite = ResourceManager.LoadAsset<Sprite>("GlobalCommon", string.Format("Textures/{0}/{1}", lockedAbility.IsPassiveAbility ? "PassiveAbilityIcons" : "AbilityIcons", iconName));
				UnlockSkillName.text   = lockedAbility.IsPassiveAbility
					? LanguageManager.Instance.GetTextValue(HeroFactory.Instance.GetPassiveAbilityConfig(lockedAbility.AbilityName).ClientDisplayName)
					: LanguageManager.Instance.GetTextValue(HeroFactory.Instance.GetBattleAbilityConfig(lockedAbility.AbilityName).ClientDisplayName);
			}
			else
			{
				// With no ability to show, the whole unlock-skill block two levels above the icon
				// is hidden.
				UnlockSkillIcon.transform.parent.parent.gameObject.SetActive(false);
			}

			HpText.text			  = oldHeroAttrs.MaxHealth.ToString();
			HpTextNew.text		  = newHeroAttrs.MaxHealth.ToString();
			MajorAttackText.text      = oldHeroAttrs.MajorAttack.ToString();
			MajorAttackTextNew.text   = newHeroAttrs.MajorAttack.ToString();
			MinorAttackText.text      = oldHeroAttrs.SecondaryAttack.ToString();
			MinorAttackTextNew.text   = newHeroAttrs.SecondaryAttack.ToString();
			// Critical chance is shown as the raw value followed by a percent sign, so 15 becomes
			// 15%.
			CriticalChanceText.text   = oldHeroAttrs.CriticalHitChance + "%";
			CriticalChanceTextNew.text = newHeroAttrs.CriticalHitChance + "%";

			OnClosed = onClosed;
		}

		/// <summary>
		/// Runs the reveal sequence once, started from Start. Each step starts its animation by
		/// enabling the panel's Animator and registers two callbacks on the clip: one at 1.0 that
		/// sets the completion flag and one at 0.6666667 that plays the step's sound. The coroutine
		/// then yields one frame at a time until the flag is set, so steps never overlap.
		/// </summary>
		private IEnumerator VisualFlow()
		{
			yield return new WaitForSeconds(DelayBeforeLevelTextAnimation);
			TierTextPanel.enabled = true;
			AnimationEventHandler.RegisterAnimationEvent(TierTextPanel, "LevelIncrease", 1.0f, OnLevelIncreaseFinished);
			AnimationEventHandler.RegisterAnimationEvent(TierTextPanel, "LevelIncrease", 0.6666667f, PlayLevelIncreaseSfx);

			// Waits frame by frame until the tier clip's end callback fires.
			while (!_levelIncreaseFinished)
			{
				yield return null;
			}

			//Play delay for readers to digest "lvl->lvl+1" before playing attribute animations           
			yield return new WaitForSeconds(DelayBeforeAttributeAnimationsStart);

			//Health
			//--------------
			if (HpPanel.gameObject.activeInHierarchy)
			{
				// Reached only when the panel is active in the hierarchy; an inactive panel is
				// skipped because its animation could not play and the wait below would never end.
				// The shared flag is cleared first so an earlier panel's completion does not end
				// this wait at once.
				_attributeIncreaseFinished = false;
				HpPanel.enabled = true;
				AnimationEventHandler.RegisterAnimationEvent(HpPanel, "AttributeIncrease", 1.0f, OnAttributeIncreaseFinished);
				AnimationEventHandler.RegisterAnimationEvent(HpPanel, "AttributeIncrease", 0.6666667f, PlayAttributeIncreaseSfx);

				while (!_attributeIncreaseFinished)
				{
					yield return null;
				}
			}
			//--------------


			//Major Attack
			//--------------
			if (MajorAttackPanel.gameObject.activeInHierarchy)
			{
				// Same pattern as health: clear the shared flag, start the clip, then wait for its
				// end callback.
				_attributeIncreaseFinished = false;
				MajorAttackPanel.enabled = true;
				AnimationEventHandler.RegisterAnimationEvent(MajorAttackPanel, "AttributeIncrease", 1.0f, OnAttributeIncreaseFinished);
				AnimationEventHandler.RegisterAnimationEvent(MajorAttackPanel, "AttributeIncrease", 0.6666667f, PlayAttributeIncreaseSfx);

				while (!_attributeIncreaseFinished)
				{
					yield return null;
				}
			}
			//--------------


			//Minor Attack
			//--------------
			if (MinorAttackPanel.gameObject.activeInHierarchy)
			{
				_attributeIncreaseFinished = false;
				MinorAttackPanel.enabled = true;
				AnimationEventHandler.RegisterAnimationEvent(MinorAttackPanel, "AttributeIncrease", 1.0f, OnAttributeIncreaseFinished);
				AnimationEventHandler.RegisterAnimationEvent(MinorAttackPanel, "AttributeIncrease", 0.6666667f, PlayAttributeIncreaseSfx);

				while (!_attributeIncreaseFinished)
				{
					yield return null;
				}
			}
			//--------------


			//Critical Hit
			//--------------
			if (CriticalChancePanel.gameObject.activeInHierarchy)
			{
				_attributeIncreaseFinished = false;
				CriticalChancePanel.enabled = true;
				AnimationEventHandler.RegisterAnimationEvent(CriticalChancePanel, "AttributeIncrease", 1.0f, OnAttributeIncreaseFinished);
				AnimationEventHandler.RegisterAnimationEvent(CriticalChancePanel, "AttributeIncrease", 0.6666667f, PlayAttributeIncreaseSfx);

				while (!_attributeIncreaseFinished)
				{
					yield return null;
				}
			}
			//--------------

			//Unlock Skill
			//--------------
			_unlockSkillFinished = false;
			// The unlock panel is made visible through its CanvasGroup alpha and its clip is
			// started. The coroutine does not wait for it, so OK becomes interactable right after
			// this clip starts.
			UnlockSkillPanel.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;
			UnlockSkillPanel.enabled = true;
			AnimationEventHandler.RegisterAnimationEvent(UnlockSkillPanel, "Display", 1.0f, OnUnlockSkillFinished);
			AnimationEventHandler.RegisterAnimationEvent(UnlockSkillPanel, "Display", 0.6666667f, PlayUnlockSkillSfx);
			//--------------

			ButtonOk.interactable = true;
		}

		/// <summary>
		/// Sound callbacks registered at 0.6666667 of each clip; all four attribute panels share
		/// this one.
		/// </summary>
		private void PlayAttributeIncreaseSfx()
		{
			SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "ItemRewarded", 1.0f, false);
		}

		private void PlayLevelIncreaseSfx()
		{
			SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "LevelTierNumber", 1.0f, false);
		}

		private void PlayUnlockSkillSfx()
		{
			SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "SkillUnlocked", 1.0f, false);
		}

		/// <summary>
		/// End-of-clip callbacks. They only set flags and leave all sequencing to VisualFlow.
		/// </summary>
		private void OnAttributeIncreaseFinished()
		{
			_attributeIncreaseFinished = true;
		}

		private void OnLevelIncreaseFinished()
		{
			_levelIncreaseFinished = true;
		}

		private void OnUnlockSkillFinished()
		{
			_unlockSkillFinished = true;
		}

		#endregion
	}
}
