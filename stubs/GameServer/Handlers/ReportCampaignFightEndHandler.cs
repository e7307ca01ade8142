// Server stand-in (replaces the game server's ReportCampaignFightEnd page): checks the fight, moves the campaign (or the daily rift) on and gives the level's loot.
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.GamePlay.Configs;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Client.GamePlay.Configs;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class ReportCampaignFightEndHandler : UserPageHandler<ReportCampaignFightEndMessage.RequestData, ReportCampaignFightEndMessage.ResponseData>
	{
		int m_LastExtraRewardId;

		public ReportCampaignFightEndHandler(UserStore store)
			: base(new ReportCampaignFightEndMessage(null), store)
		{
		}

		/// <summary>
		/// The client reports only won fights. The fight must be one the user joined, at the level
		/// reported, and each shard it burst one that a monster dropped. A win at the user's current
		/// level gives the first-time loot and moves the campaign on; a replay gives the later loot.
		/// The level's mythril and the burst shards come on top; the extra reward, the gold again, is
		/// kept for an ad watched after the fight. A win in the daily rift moves the rift on instead,
		/// and finishes it after its last level.
		/// </summary>
		protected override string Apply(ReportCampaignFightEndMessage.RequestData request, UserData user, ReportCampaignFightEndMessage.ResponseData response)
		{
			CampaignFight fight;
			if (!Store.Fights.TryGetValue(request.FightId, out fight) || fight.UserId != user.UserId
				|| fight.Race != request.CurrentRace || fight.LevelOrder != request.CurrentLevelOrder)
			{
				response.ErrorType = ReportCampaignFightEndMessage.ErrorType.FightNotFound;
				return "The fight is not found.";
			}
			if (request.BurstedElementShards.Distinct().Count() != request.BurstedElementShards.Count
				|| request.BurstedElementShards.Any(i => i < 0 || i >= fight.ElementShardDrops.Count || !fight.ElementShardDrops[i]))
			{
				response.ErrorType = ReportCampaignFightEndMessage.ErrorType.BadElementShardDrops;
				return "The element shards do not match the fight.";
			}
			Store.Fights.Remove(fight.FightId);

			CampaignLevelConfigData level = Store.Levels.CampaignLevelConfigs[fight.Race][fight.LevelOrder];
			Dictionary<int, int> stars;
			if (!user.Campaign.StarCountMap.TryGetValue(fight.Race, out stars))
			{
				stars = new Dictionary<int, int>();
				user.Campaign.StarCountMap.Add(fight.Race, stars);
			}
			int starCount = GlobalCommon.GetCampaignLevelStarCount(request.AllHeroAlive, request.AllHero50PlusPercentHpLeft);
			int oldStars;
			stars[fight.LevelOrder] = stars.TryGetValue(fight.LevelOrder, out oldStars) ? System.Math.Max(oldStars, starCount) : starCount;

			// A rift level is played once, at the rift's current level; its loot grows with the levels
			// cleared before it.
			bool daily = fight.Race >= GlobalCommon.CampaignRace.DailyMonday;
			bool firstTime = daily || user.Campaign.Race == fight.Race && user.Campaign.LevelOrder == fight.LevelOrder;
			foreach (LootDropItemData drop in firstTime ? level.LootDropsFirstTime : level.LootDropsAfterwards)
			{
				if (Store.Random.Next(100) < drop.ProbabilityPercentage)
				{
					int count = Store.Random.Next(drop.MinDropCount, drop.MaxDropCount + 1);
					ClientRewardBase reward = CreateReward(user, fight.Race, drop.LootType, drop.LootTypeStringArg,
						daily ? DailyCampaignLootDrop.GetLootDropCount(user.DailyCampaign, count) : count);
					if (reward != null)
					{
						response.Rewards.Add(reward);
					}
				}
			}
			if (level.MythrilDrop > 0)
			{
				response.Rewards.Add(new ClientRewardMythril { Quantity = level.MythrilDrop });
			}
			if (request.BurstedElementShards.Count > 0)
			{
				response.Rewards.Add(new ClientRewardElementShard { Element = fight.ElementShardElement, Quantity = request.BurstedElementShards.Count });
			}
			foreach (ClientRewardBase reward in response.Rewards)
			{
				reward.Reward(user);
			}
			ApplyStory(user, fight, response.Rewards);

			ClientRewardGold gold = response.Rewards.OfType<ClientRewardGold>().FirstOrDefault();
			if (gold != null)
			{
				response.ExtraRewards = new ClientRewardGold { Quantity = gold.Quantity };
				response.DbExtraRewardId = ++m_LastExtraRewardId;
				Store.ExtraRewards[response.DbExtraRewardId] = new KeyValuePair<long, ClientRewardBase>(user.UserId, response.ExtraRewards);
			}

			GlobalCommon.CampaignRace nextRace;
			int nextLevelOrder;
			if (daily)
			{
				// The rift's last level finishes it for the day.
				user.DailyCampaign.Finished = Store.Levels.ProceedToNextLevel(fight.Race, fight.LevelOrder, out nextRace, out nextLevelOrder);
				user.DailyCampaign.LevelOrder = nextLevelOrder;
				response.DailyCampaignData = UserStore.Copy(user.DailyCampaign);
			}
			else
			{
				if (firstTime)
				{
					// The shop's tutorial after Area1's fifth level gives the client the diamonds of the small hero
					// pack that it then buys (TutorialShopYouGotDiamonds); the server keeps them too.
					if (fight.Race == GlobalCommon.CampaignRace.Area1 && fight.LevelOrder == 5)
					{
						user.InventoryData.Diamond += PurchaseCommon.ExchangeProductPriceMap[PurchaseCommon.ExchangeProductType.CardPackSmall];
					}
					response.FinishedAllLevels = Store.Levels.ProceedToNextLevel(fight.Race, fight.LevelOrder, out nextRace, out nextLevelOrder);
					user.Campaign.Race = nextRace;
					user.Campaign.LevelOrder = nextLevelOrder;
				}
				response.CampaignData = UserStore.Copy(user.Campaign);
			}
			response.PendingRewards.AddRange(user.UserPendingRewards);
			return null;
		}

		/// <summary>
		/// What the client's CampaignFightEndScreen does after a win of Area1: level 2 raises every Original
		/// hero one tier; levels 3 and 6 put Yi's and Nicole's card of the rewards into set 1's back row
		/// slot 0 and 1, unless the slot is taken.
		/// </summary>
		static void ApplyStory(UserData user, CampaignFight fight, List<ClientRewardBase> rewards)
		{
			if (fight.Race != GlobalCommon.CampaignRace.Area1)
			{
				return;
			}
			if (fight.LevelOrder == 2)
			{
				foreach (UserHeroData hero in user.InventoryHeroes.Where(h => h.Tier == HeroTier.Original).ToList())
				{
					hero.Tier = hero.Tier + 1;
					user.UpdateHero(hero);
				}
				return;
			}
			int slot = fight.LevelOrder == 3 ? 0 : fight.LevelOrder == 6 ? 1 : -1;
			ClientRewardHeroCard card = rewards.OfType<ClientRewardHeroCard>().FirstOrDefault(r =>
				r.HeroData.OccupationName == (slot == 0 ? "Player Hero Yi" : "Player Hero Nicole"));
			if (slot >= 0 && card != null && !user.Set1BackRowHeroes.ContainsKey(slot))
			{
				user.Set1BackRowHeroes.Add(slot, new UserHeroData(card.HeroData));
			}
		}

		/// <summary>
		/// Null for a hero card when no hero fits (an area with no hero of its own, a user with none).
		/// </summary>
		ClientRewardBase CreateReward(UserData user, GlobalCommon.CampaignRace race, GlobalCommon.LootDropType type, string argument, int quantity)
		{
			IEnumerable<HeroOccupation> heroes;
			switch (type)
			{
				case GlobalCommon.LootDropType.Gold:
					return new ClientRewardGold { Quantity = quantity };
				case GlobalCommon.LootDropType.Diamond:
					return new ClientRewardDiamond { Quantity = quantity };
				case GlobalCommon.LootDropType.Mythril:
					return new ClientRewardMythril { Quantity = quantity };
				case GlobalCommon.LootDropType.FixedHeroCard:
					heroes = Store.Heroes.Occupations.Where(o => o.Name == argument);
					break;
				case GlobalCommon.LootDropType.RandomOwnedHeroCard:
					heroes = Store.PlayableOccupations.Where(o => user.GetInventoryHeroCard(o.Name) != null);
					break;
				case GlobalCommon.LootDropType.RandomAreaHeroCard:
					heroes = Store.PlayableOccupations.Where(o => o.DropArea == race);
					break;
				case GlobalCommon.LootDropType.RandomNewHeroCard:
					heroes = Store.PlayableOccupations.Where(o => user.GetInventoryHeroCard(o.Name) == null);
					break;
				case GlobalCommon.LootDropType.RandomHeroCard:
					heroes = Store.PlayableOccupations;
					break;
				default:
					// The shard types follow the elements' order: Gold, Wood, Water, Fire, Earth.
					return new ClientRewardElementShard
					{
						Element = (GlobalCommon.GemElement)(type - GlobalCommon.LootDropType.ElementShardGold),
						Quantity = quantity
					};
			}
			List<HeroOccupation> candidates = heroes.ToList();
			if (candidates.Count == 0)
			{
				return null;
			}
			return Store.HeroCardReward(user, candidates.SelectRandomElement(Store.Random), quantity);
		}
	}
}
