/*
 * Shows the preview and confirmation popup for raising a hero's tier, opened over a
 * HeroDetailsPopup. Setup compares the hero's attributes at its current tier and the next one, at
 * the same level, and hides rows that do not change. It also shows the ability the next tier
 * unlocks and checks the level and element-shard requirements, which decide which buttons stay
 * visible. Confirming sends an UpgradeHeroCardTierMessage; on success the HeroTierUpFinishScreen
 * is pushed, and when it closes this popup is removed and the success handler receives the server
 * response. The shop button closes both this popup and its parent before switching to the shop.
 */
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.UI.Screens;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;
using _Text = SmartLocalization.LanguageManager;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
	public class HeroTierUpPopup : ScreenLogic 
	{
		public GameObject    HeroCardAnchor;
		public TMPro.TMP_Text    FromTierText;
		public TMPro.TMP_Text    ToTierText;
		public TMPro.TMP_Text    FromHpText;
		public TMPro.TMP_Text    ToHpText;
		public TMPro.TMP_Text    FromMajorAttackText;
		public TMPro.TMP_Text    ToMajorAttackText;
		public TMPro.TMP_Text    FromMinorAttackText;
		public TMPro.TMP_Text    ToMinorAttackText;
		public TMPro.TMP_Text    FromCriticalChanceText;
		public TMPro.TMP_Text    ToCriticalChanceText;
		public Image UnlockSkillIcon;
		public TMPro.TMP_Text    UnlockSkillText;
		public TMPro.TMP_Text    RequiredHeroLevelText;
		public TMPro.TMP_Text    RequiredShardText;
		public TMPro.TMP_Text    RequiredShardTitle;
		public TMPro.TMP_Text    ResourceNotEnoughText;
		public Button ButtonOkMiddle;
		public Button ButtonOkLeft;
		public Button ButtonGoToShop;
		public Button ButtonCancel;
		public Button ButtonTierUp;
		public Color  ErrorColor;
		public Color  OriginalTextColor;

		/// <summary>
		/// All set in Setup. _heroId is sent in the upgrade request, the parent popup is closed
		/// along with this one when going to the shop, and the shard flag tells the shop handler to
		/// open the resources tab.
		/// </summary>
		private long  _heroId;
		private System.Action<UpgradeHeroCardTierMessage.ResponseData> _heroTierUpSuccessHandler;
		private HeroDetailsPopup _parentPopup;
		private bool _notEnoughElementShard;

		#region Engine events
		/// <summary>
		/// Every button listener is added here once; which buttons are visible is decided by Setup.
		/// </summary>
		void Start()
		{
			ButtonOkMiddle.onClick.AddListener(Close);
			ButtonOkLeft.onClick.AddListener(Close);
			ButtonCancel.onClick.AddListener(Close);
			ButtonGoToShop.onClick.AddListener(OnButtonGoToShopClicked);
			ButtonTierUp.onClick.AddListener(OnButtonTierUpClicked);
		}
		#endregion
	

		#region Actions
		/// <summary>
		/// Cancel and both OK buttons share this handler. It removes only this popup and leaves the
		/// parent details popup open.
		/// </summary>
		private void Close()
		{
			ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
		}

		/// <summary>
		/// The request carries the current user id and the hero id saved by Setup. The returned
		/// pending action drives a loading circle while the request is in flight.
		/// </summary>
		private void OnButtonTierUpClicked()
		{
			UserData userData = ClientUserDataManager.Instance.UserData;

			// Update hero
			UpgradeHeroCardTierMessage httpMessage = new UpgradeHeroCardTierMessage(new UpgradeHeroCardTierMessage.RequestData	
			{
				UserId = userData.UserId,
				HeroId = _heroId
			});

			GamePlay.PendingActions.PendingAction pendingAction = HttpMessageManager.SendHttpMessage<UpgradeHeroCardTierMessage.RequestData, UpgradeHeroCardTierMessage.ResponseData>(httpMessage, response =>
			{
				// A false Result means the server refused the upgrade: its error message is
				// logged, a generic failure popup is shown, and this popup stays open.
				if (response.Result)
				{
					// The finish screen is pushed on top of this popup and set up from the
					// upgraded hero in the response. Its close callback removes this popup and
					// only then calls the success handler with the same response, so the handler
					// runs after both screens are gone.
					StartCoroutine(ScreenStack.Instance.PushScreenNew<HeroTierUpFinishScreen>("Screens/HeroTierUpFinishScreen/Screen", (screen) =>
						screen.Setup(response.UpgradedHero.OccupationName, response.UpgradedHero.Tier, response.UpgradedHero.HeroLevel, () =>
						{
							ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
							if (_heroTierUpSuccessHandler != null)
							{
								_heroTierUpSuccessHandler(response);
							}
						})));
				}
				else
				{
					Debug.LogError(response.ErrorMessage);
					ScreenStack.Instance.PopupNoCloseButton("Hero Tier Up Failed!", "OK");
				}
			}, (s, s1) =>
			{
				// Error callback for a failed request, as distinct from a refused upgrade. Only a
				// network problem icon is shown, and the popup stays open.
				NetworkProblemIcon.Create("Menu", "Common/Controls/NetworkProblemIcon");
			});

			LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
		}

		/// <summary>
		/// Closes this popup and the parent details popup first. When shards are short, it then
		/// switches on the resources toggle of shop sub-panel 2 and focuses that sub-panel.
		/// </summary>
		private void OnButtonGoToShopClicked()
		{
			ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
			ScreenStack.Instance.RemoveScreen(_parentPopup, ScreenFade.FadeoutTypes.None);

			if (_notEnoughElementShard)
			{
				MainScreen.Instance.GetSubPanel<OnlineShopPanel>(2).ResourcesToggle.isOn = true;
				MainScreen.Instance.FocusOnSubPanel(2);
			}
		}
		#endregion


		#region Public methods

		/// <summary>
		/// heroData must be a UserHeroData, since its HeroId is read through that cast.
		/// heroTierUpFinishedHandler runs only after a successful upgrade, once the finish screen
		/// has closed.
		/// </summary>
		public void Setup(HeroData heroData, System.Action<UpgradeHeroCardTierMessage.ResponseData> heroTierUpFinishedHandler, HeroDetailsPopup parentPopup)
		{
			_parentPopup = parentPopup;
			_heroId = (heroData as UserHeroData).HeroId;
			_heroTierUpSuccessHandler = heroTierUpFinishedHandler;

			// The occupation looked up by name supplies the ability slots used below for the next
			// tier's unlock.
			HeroOccupation hero = HeroFactory.Instance.OccupationMap[heroData.OccupationName];

			HeroCardUICommon heroCard = ResourceManager.InstantiateRectTransformPrefab("Menu", "Common/Controls/HeroCardUICommon", HeroCardAnchor, Vector2.zero).GetComponent<HeroCardUICommon>();
			heroCard.Setup(heroData.OccupationName, -1, heroData.Tier, false, false, false, false, false);

			//set attribute values
			int lvl = heroData.HeroLevel;
			// Same level at the current and the next tier, so each row shows only what the tier-up
			// changes.
			HeroAttributes fromHeroAttrs = HeroFactory.Instance.GetHeroAttributes(heroData.OccupationName, lvl, heroData.Tier);
			HeroAttributes toHeroAttrs = HeroFactory.Instance.GetHeroAttributes(heroData.OccupationName, lvl, heroData.Tier + 1);

			FromTierText.text     = _Text.Instance.SafeFormat("UI.Common.HeroTierLong", (int)heroData.Tier);
			ToTierText.text       = _Text.Instance.SafeFormat("UI.Common.HeroTierLong", (int)heroData.Tier + 1);

			// A row whose value would not change is hidden by deactivating the text's parent; for
			// example, MaxHealth of 500 at both tiers hides the health row.
			if (fromHeroAttrs.MaxHealth != toHeroAttrs.MaxHealth)
			{
				FromHpText.text = fromHeroAttrs.MaxHealth.ToString();
				ToHpText.text = toHeroAttrs.MaxHealth.ToString();
			}
			else
			{
				FromHpText.transform.parent.gameObject.SetActive(false);
			}

			if (fromHeroAttrs.MajorAttack != toHeroAttrs.MajorAttack)
			{
				FromMajorAttackText.text  = fromHeroAttrs.MajorAttack.ToString();
				ToMajorAttackText.text    = toHeroAttrs.MajorAttack.ToString();
			}
			else
			{
				FromMajorAttackText.transform.parent.gameObject.SetActive(false);
			}

			if (fromHeroAttrs.SecondaryAttack != toHeroAttrs.SecondaryAttack)
			{
				FromMinorAttackText.text  = fromHeroAttrs.SecondaryAttack.ToString();
				ToMinorAttackText.text    = toHeroAttrs.SecondaryAttack.ToString();
			}
			else
			{
				FromMinorAttackText.transform.parent.gameObject.SetActive(false);
			}

			if (fromHeroAttrs.CriticalHitChance != toHeroAttrs.CriticalHitChance)
			{
				FromCriticalChanceText.text = string.Format("{0}%", fromHeroAttrs.CriticalHitChance);
				ToCriticalChanceText.text = string.Format("{0}%", toHeroAttrs.CriticalHitChance);
			}
			else
			{
				FromCriticalChanceText.transform.parent.gameObject.SetActive(false);
			}

			// The slot index is the current tier, which equals the next tier minus one and matches
			// the index HeroTierUpFinishScreen uses; for example, tier 2 reads slot 2 and needs at
			// least 3 slots. Only the slot's first ability is shown, and the whole line is hidden
			// when there is none.
			if (hero.AbilitySlots.Count > (int)heroData.Tier && hero.AbilitySlots[(int)heroData.Tier].Abilities.Any())
			{
				HeroData.AbilityData lockedAbility = hero.AbilitySlots[(int) heroData.Tier].Abilities[0];
				string iconName = lockedAbility.IsPassiveAbility
					? HeroFactory.Instance.GetPassiveAbilityConfig(lockedAbility.AbilityName).IconName 
					: HeroFactory.Instance.GetBattleAbilityConfig(lockedAbility.AbilityName).IconName + "_n";
				string abilityName = lockedAbility.IsPassiveAbility
					? HeroFactory.Instance.GetPassiveAbilityConfig(lockedAbility.AbilityName).ClientDisplayName
					: HeroFactory.Instance.GetBattleAbilityConfig(lockedAbility.AbilityName).ClientDisplayName;
				UnlockSkillIcon.sprite = ResourceManager.LoadAsset<Sprite>("GlobalCommon", string.Format("Textures/{0}/{1}", lockedAbility.IsPassiveAbility ? "PassiveAbilityIcons" : "AbilityIcons", iconName));
				// The localized ability name is inserted into the localized unlock sentence.
				UnlockSkillText.text   = _Text.Instance.SafeFormat("UI.HeroTierUpPopup.UnlockSkill", _Text.Instance.GetTextValue(abilityName));
			}
			else
			{
				UnlockSkillText.transform.parent.gameObject.SetActive(false);
			}

			HeroOccupation heroOccupation = HeroFactory.Instance.GetHeroOccupation(heroData.OccupationName);
			// Both requirement tables are keyed by the current tier, and the shard count is
			// checked only for the hero's own element.
			int requiredLevel = HeroConstants.HeroTierUpLevelMap[heroData.Tier];
			short requiredElementShards = HeroConstants.HeroTierUpRequiredElementShard[heroData.Tier];
			short gotElementShards = ClientUserDataManager.Instance.UserData.InventoryData.GetElementShardCount(heroOccupation.Element);
			bool notEnoughLevel = heroData.HeroLevel < requiredLevel;
			_notEnoughElementShard = gotElementShards < requiredElementShards;

			RequiredHeroLevelText.text = requiredLevel.ToString();
			RequiredHeroLevelText.color = notEnoughLevel ? ErrorColor : OriginalTextColor;

			// The title names the element by its EnumDescription attribute when one is present,
			// otherwise by the enum name.
			GlobalCommon.EnumDescription elementDescAttr = heroOccupation.Element.GetAttributeOfType<GlobalCommon.EnumDescription>();

			RequiredShardTitle.text = _Text.Instance.SafeFormat("UI.HeroTierUpPopup.RequiredElementShard", 
				elementDescAttr != null ? elementDescAttr.Description : heroOccupation.Element.ToString());
			// When short, shows owned/required, for example 3/10 followed by the element's inline
			// shard sprite; otherwise it shows only the required count, such as 10 and the sprite.
			// Either way the text takes the error color when short.
			RequiredShardText.text = _notEnoughElementShard
				? string.Format("{0}/{1} {2}", gotElementShards, requiredElementShards, InlineSpritesHelper.GetSpriteTag("ElementShard" + heroOccupation.Element))
				: string.Format("{0} {1}", requiredElementShards, InlineSpritesHelper.GetSpriteTag("ElementShard" + heroOccupation.Element));
			RequiredShardText.color = _notEnoughElementShard ? ErrorColor : OriginalTextColor;

			// Buttons follow the first failing requirement. Too low a level leaves only the middle
			// OK, too few shards leaves the left OK and the shop button, and meeting both leaves
			// Tier Up and Cancel. The level check wins when both fail.
			if(notEnoughLevel)
			{
				ButtonOkLeft.gameObject.SetActive(false);
				ButtonGoToShop.gameObject.SetActive(false);
				ButtonTierUp.gameObject.SetActive(false);
				ButtonCancel.gameObject.SetActive(false);
			}
			else if (_notEnoughElementShard)
			{
				ButtonTierUp.gameObject.SetActive(false);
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
		#endregion
	}
}
