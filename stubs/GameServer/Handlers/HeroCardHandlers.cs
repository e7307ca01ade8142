// Server stand-in (replaces the game server's hero card pages: UpgradeHeroCard, UpgradeHeroCardTier, UpgradeHeroAbility, SellHeroCard, DebugHandlers/CheatHeroQuickLevelUp): applies to the stored user the rules the client shows (the experience table, HeroConstants).
using System;
using System.Linq;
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
	public abstract class HeroPageHandler<TRequest, TResponse> : UserPageHandler<TRequest, TResponse>
		where TRequest : RequestDataBase, new()
		where TResponse : ResponseDataBase, new()
	{
		readonly Func<TRequest, long> m_HeroId;

		protected HeroPageHandler(HttpMessage<TRequest, TResponse> message, UserStore store, Func<TRequest, long> heroId)
			: base(message, store)
		{
			m_HeroId = heroId;
		}

		protected abstract string Apply(TRequest request, UserData user, UserHeroData hero, TResponse response);

		protected override string Apply(TRequest request, UserData user, TResponse response)
		{
			UserHeroData hero = user.InventoryHeroes.FirstOrDefault(h => h.HeroId == m_HeroId(request));
			return hero == null ? "You don't own this hero." : Apply(request, user, hero, response);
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

		protected override string Apply(UpgradeHeroCardMessage.RequestData request, UserData user, UserHeroData hero, UpgradeHeroCardMessage.ResponseData response)
		{
			if (hero.HeroLevel >= HeroConstants.MaxHeroLevel)
			{
				return "The hero is at its highest level.";
			}
			int gold = HeroConstants.GetHeroLevelUpRequiredGold(hero.HeroLevel);
			if (user.InventoryData.Gold < gold)
			{
				return "You don't have enough gold.";
			}
			if (hero.Experience < Store.HeroExperience.GetRequiredExpForLevel(hero.HeroLevel + 1))
			{
				return "You don't have enough hero cards.";
			}

			user.InventoryData.Gold -= gold;
			response.UpgradedHero = Upgrade(user, hero, h => h.HeroLevel++);
			response.Gold = user.InventoryData.Gold;
			return null;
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

		protected override string Apply(UpgradeHeroCardTierMessage.RequestData request, UserData user, UserHeroData hero, UpgradeHeroCardTierMessage.ResponseData response)
		{
			int level;
			short shards;
			if (!HeroConstants.HeroTierUpLevelMap.TryGetValue(hero.Tier, out level) ||
				!HeroConstants.HeroTierUpRequiredElementShard.TryGetValue(hero.Tier, out shards))
			{
				return "This hero can't be raised to a higher tier.";
			}
			if (hero.HeroLevel < level)
			{
				return string.Format("The hero must be at level {0}.", level);
			}
			GlobalCommon.GemElement element = Store.Heroes.GetHeroOccupation(hero.OccupationName).Element;
			if (user.InventoryData.GetElementShardCount(element) < shards)
			{
				return "You don't have enough element shards.";
			}

			user.InventoryData.SetElementShardCount(element, (short)(user.InventoryData.GetElementShardCount(element) - shards));
			response.UpgradedHero = Upgrade(user, hero, h => h.Tier++);
			response.ElementShardCount = user.InventoryData.GetElementShardCount(element);
			response.Element = element;
			return null;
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

		protected override string Apply(UpgradeHeroAbilityMessage.RequestData request, UserData user, UserHeroData hero, UpgradeHeroAbilityMessage.ResponseData response)
		{
			int index = request.AbilityIndex;
			HeroOccupation occupation = Store.Heroes.GetHeroOccupation(hero.OccupationName);
			if (index < 0 || index >= hero.AbilityLevels.Count || index >= occupation.AbilitySlots.Count || index >= (int)hero.Tier)
			{
				return "This ability is locked.";
			}
			int abilityLevel = hero.AbilityLevels[index];
			if (abilityLevel >= occupation.AbilitySlots[index].Abilities.Count || abilityLevel > HeroConstants.AbilityUpgradeMythrilRequirements.GetLength(1))
			{
				return "This skill level is already maxed out.";
			}
			if (hero.HeroLevel < HeroConstants.HeroSkillUpgradeRequireLevelMap[index, abilityLevel])
			{
				return "The hero's level is too low.";
			}
			short mythril = HeroConstants.AbilityUpgradeMythrilRequirements[index, abilityLevel - 1];
			if (user.InventoryData.Mythril < mythril)
			{
				return "You don't have enough Mythril.";
			}

			user.InventoryData.Mythril -= mythril;
			response.UpgradedHero = Upgrade(user, hero, h => h.AbilityLevels[index]++);
			response.Mythril = user.InventoryData.Mythril;
			return null;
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

		protected override string Apply(SellHeroCardMessage.RequestData request, UserData user, UserHeroData hero, SellHeroCardMessage.ResponseData response)
		{
			if (!HeroConstants.HeroBaseValueMap.ContainsKey(hero.Tier))
			{
				return "This hero can't be sold.";
			}

			user.InventoryData.Gold += HeroConstants.GetHeroCardPrice(hero.Tier, hero.HeroLevel, Math.Min(hero.AbilityLevels.Count, (int)hero.Tier));
			user.DeleteHero(hero.HeroId);
			response.Gold = user.InventoryData.Gold;
			return null;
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

		protected override string Apply(CheatHeroQuickLevelUpMessage.RequestData request, UserData user, UserHeroData hero, CheatHeroQuickLevelUpMessage.ResponseData response)
		{
			if (hero.HeroLevel >= HeroConstants.MaxHeroLevel)
			{
				return "The hero is at its highest level.";
			}

			response.UpgradedHero = Upgrade(user, hero, h =>
			{
				h.HeroLevel++;
				h.Experience = Math.Max(h.Experience, Store.HeroExperience.GetRequiredExpForLevel(h.HeroLevel));
			});
			return null;
		}
	}
}
