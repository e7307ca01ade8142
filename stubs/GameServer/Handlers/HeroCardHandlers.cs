// Server stand-in (replaces the game server's hero card pages: UpgradeHeroCard, UpgradeHeroCardTier, UpgradeHeroAbility, SellHeroCard, DebugHandlers/CheatHeroQuickLevelUp): applies to the stored user the rules the client shows (the experience table, HeroConstants).
using System;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	/// <summary>
	/// A page about one of the user's hero cards: a hero the user doesn't own is refused; changes go
	/// to a copy that replaces the stored card (in the inventory and in the sets) and is answered.
	/// </summary>
	public abstract class HeroPageHandler<TRequest, TResponse> : PageHandler<TRequest, TResponse>
		where TRequest : RequestDataBase, new()
		where TResponse : ResponseDataBase, new()
	{
		protected readonly UserStore Store;
		readonly Func<TRequest, long> m_HeroId;

		protected HeroPageHandler(HttpMessage<TRequest, TResponse> message, UserStore store, Func<TRequest, long> heroId)
			: base(message)
		{
			Store = store;
			m_HeroId = heroId;
		}

		protected abstract TResponse Answer(TRequest request, UserData user, UserHeroData hero);

		protected override TResponse Answer(TRequest request)
		{
			UserData user = Store.Find(request.UserId);
			UserHeroData hero = UserStore.FindHero(user, m_HeroId(request));
			return hero == null ? UserStore.Refuse<TResponse>("You don't own this hero.") : Answer(request, user, hero);
		}

		protected static UserHeroData Upgrade(UserData user, UserHeroData hero, Action<UserHeroData> change)
		{
			UserHeroData upgraded = new UserHeroData(hero);
			change(upgraded);
			user.UpdateHero(upgraded);
			return upgraded;
		}
	}
	/// <summary>
	/// One level up: the gold of HeroConstants for the next level and the hero cards (experience) that
	/// the table asks for it; the cards are counted, not spent, since experience is their total.
	/// </summary>
	public class UpgradeHeroCardHandler : HeroPageHandler<UpgradeHeroCardMessage.RequestData, UpgradeHeroCardMessage.ResponseData>
	{
		public UpgradeHeroCardHandler(UserStore store)
			: base(new UpgradeHeroCardMessage(null), store, request => request.HeroId)
		{
		}

		protected override UpgradeHeroCardMessage.ResponseData Answer(UpgradeHeroCardMessage.RequestData request, UserData user, UserHeroData hero)
		{
			if (hero.HeroLevel >= HeroConstants.MaxHeroLevel)
			{
				return UserStore.Refuse<UpgradeHeroCardMessage.ResponseData>("The hero is at its highest level.");
			}
			int gold = HeroConstants.GetHeroLevelUpRequiredGold(hero.HeroLevel);
			if (user.InventoryData.Gold < gold)
			{
				return UserStore.Refuse<UpgradeHeroCardMessage.ResponseData>("You don't have enough gold.");
			}
			if (hero.Experience < Store.HeroExperience.GetRequiredExpForLevel(hero.HeroLevel + 1))
			{
				return UserStore.Refuse<UpgradeHeroCardMessage.ResponseData>("You don't have enough hero cards.");
			}

			user.InventoryData.Gold -= gold;
			UserHeroData upgraded = Upgrade(user, hero, h => h.HeroLevel++);
			return new UpgradeHeroCardMessage.ResponseData { UpgradedHero = upgraded, Gold = user.InventoryData.Gold };
		}
	}

	/// <summary>
	/// One tier up: the hero must be at the level HeroConstants gives for its tier, and it takes that
	/// tier's element shards of the hero's element. Tier0 and Legendary have no next tier.
	/// </summary>
	public class UpgradeHeroCardTierHandler : HeroPageHandler<UpgradeHeroCardTierMessage.RequestData, UpgradeHeroCardTierMessage.ResponseData>
	{
		public UpgradeHeroCardTierHandler(UserStore store)
			: base(new UpgradeHeroCardTierMessage(null), store, request => request.HeroId)
		{
		}

		protected override UpgradeHeroCardTierMessage.ResponseData Answer(UpgradeHeroCardTierMessage.RequestData request, UserData user, UserHeroData hero)
		{
			int level;
			short shards;
			if (!HeroConstants.HeroTierUpLevelMap.TryGetValue(hero.Tier, out level) ||
				!HeroConstants.HeroTierUpRequiredElementShard.TryGetValue(hero.Tier, out shards))
			{
				return UserStore.Refuse<UpgradeHeroCardTierMessage.ResponseData>("This hero can't be raised to a higher tier.");
			}
			if (hero.HeroLevel < level)
			{
				return UserStore.Refuse<UpgradeHeroCardTierMessage.ResponseData>(string.Format("The hero must be at level {0}.", level));
			}
			GlobalCommon.GemElement element = Store.Heroes.GetHeroOccupation(hero.OccupationName).Element;
			if (user.InventoryData.GetElementShardCount(element) < shards)
			{
				return UserStore.Refuse<UpgradeHeroCardTierMessage.ResponseData>("You don't have enough element shards.");
			}

			user.InventoryData.SetElementShardCount(element, (short)(user.InventoryData.GetElementShardCount(element) - shards));
			UserHeroData upgraded = Upgrade(user, hero, h => h.Tier++);
			return new UpgradeHeroCardTierMessage.ResponseData
			{
				UpgradedHero = upgraded,
				ElementShardCount = user.InventoryData.GetElementShardCount(element),
				Element = element
			};
		}
	}

	/// <summary>
	/// One level of one ability slot: the slot must be open at the hero's tier and have a next level,
	/// the hero must be at the level HeroConstants asks, and it takes that step's Mythril.
	/// </summary>
	public class UpgradeHeroAbilityHandler : HeroPageHandler<UpgradeHeroAbilityMessage.RequestData, UpgradeHeroAbilityMessage.ResponseData>
	{
		public UpgradeHeroAbilityHandler(UserStore store)
			: base(new UpgradeHeroAbilityMessage(null), store, request => request.HeroId)
		{
		}

		protected override UpgradeHeroAbilityMessage.ResponseData Answer(UpgradeHeroAbilityMessage.RequestData request, UserData user, UserHeroData hero)
		{
			int index = request.AbilityIndex;
			HeroOccupation occupation = Store.Heroes.GetHeroOccupation(hero.OccupationName);
			if (index < 0 || index >= hero.AbilityLevels.Count || index >= occupation.AbilitySlots.Count || index >= (int)hero.Tier)
			{
				return UserStore.Refuse<UpgradeHeroAbilityMessage.ResponseData>("This ability is locked.");
			}
			int abilityLevel = hero.AbilityLevels[index];
			if (abilityLevel >= occupation.AbilitySlots[index].Abilities.Count || abilityLevel > HeroConstants.AbilityUpgradeMythrilRequirements.GetLength(1))
			{
				return UserStore.Refuse<UpgradeHeroAbilityMessage.ResponseData>("This skill level is already maxed out.");
			}
			if (hero.HeroLevel < HeroConstants.HeroSkillUpgradeRequireLevelMap[index, abilityLevel])
			{
				return UserStore.Refuse<UpgradeHeroAbilityMessage.ResponseData>("The hero's level is too low.");
			}
			short mythril = HeroConstants.AbilityUpgradeMythrilRequirements[index, abilityLevel - 1];
			if (user.InventoryData.Mythril < mythril)
			{
				return UserStore.Refuse<UpgradeHeroAbilityMessage.ResponseData>("You don't have enough Mythril.");
			}

			user.InventoryData.Mythril -= mythril;
			UserHeroData upgraded = Upgrade(user, hero, h => h.AbilityLevels[index]++);
			return new UpgradeHeroAbilityMessage.ResponseData { UpgradedHero = upgraded, Mythril = user.InventoryData.Mythril };
		}
	}

	/// <summary>
	/// Sells a hero card for HeroConstants' price of its tier, level and open ability slots; a tier with
	/// no price can't be sold.
	/// </summary>
	public class SellHeroCardHandler : HeroPageHandler<SellHeroCardMessage.RequestData, SellHeroCardMessage.ResponseData>
	{
		public SellHeroCardHandler(UserStore store)
			: base(new SellHeroCardMessage(null), store, request => request.HeroId)
		{
		}

		protected override SellHeroCardMessage.ResponseData Answer(SellHeroCardMessage.RequestData request, UserData user, UserHeroData hero)
		{
			if (!HeroConstants.HeroBaseValueMap.ContainsKey(hero.Tier))
			{
				return UserStore.Refuse<SellHeroCardMessage.ResponseData>("This hero can't be sold.");
			}

			user.InventoryData.Gold += HeroConstants.GetHeroCardPrice(hero.Tier, hero.HeroLevel, Math.Min(hero.AbilityLevels.Count, (int)hero.Tier));
			user.DeleteHero(hero.HeroId);
			return new SellHeroCardMessage.ResponseData { Gold = user.InventoryData.Gold };
		}
	}

	/// <summary>
	/// Debug: one level up for free, with the experience that level needs.
	/// </summary>
	public class CheatHeroQuickLevelUpHandler : HeroPageHandler<CheatHeroQuickLevelUpMessage.RequestData, CheatHeroQuickLevelUpMessage.ResponseData>
	{
		public CheatHeroQuickLevelUpHandler(UserStore store)
			: base(new CheatHeroQuickLevelUpMessage(null), store, request => request.HeroId)
		{
		}

		protected override CheatHeroQuickLevelUpMessage.ResponseData Answer(CheatHeroQuickLevelUpMessage.RequestData request, UserData user, UserHeroData hero)
		{
			if (hero.HeroLevel >= HeroConstants.MaxHeroLevel)
			{
				return UserStore.Refuse<CheatHeroQuickLevelUpMessage.ResponseData>("The hero is at its highest level.");
			}

			UserHeroData upgraded = Upgrade(user, hero, h =>
			{
				h.HeroLevel++;
				h.Experience = Math.Max(h.Experience, Store.HeroExperience.GetRequiredExpForLevel(h.HeroLevel));
			});
			return new CheatHeroQuickLevelUpMessage.ResponseData { UpgradedHero = upgraded };
		}
	}
}
