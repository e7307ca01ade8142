// Server stand-in (replaces the game server's JoinCampaignFight page): takes the stamina, keeps the fight and its formation (also as the user's set, as SaveEquippedHeroes does), draws the shard drops.
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.GamePlay.Configs;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	/// <summary>
	/// A fight joined and not yet reported: its level, the formation the client sent, and which
	/// monsters drop a shard.
	/// </summary>
	public class CampaignFight
	{
		public long FightId;
		public long UserId;
		public GlobalCommon.CampaignRace Race;
		public int LevelOrder;
		public int UsedSetIndex;
		public Dictionary<int, long> FrontRowHeroes;
		public Dictionary<int, long> BackRowHeroes;
		public List<bool> ElementShardDrops = new List<bool>();
		public GlobalCommon.GemElement ElementShardElement;
	}

	public class JoinCampaignFightHandler : UserPageHandler<JoinCampaignFightMessage.RequestData, JoinCampaignFightMessage.ResponseData>
	{
		long m_LastFightId;

		public JoinCampaignFightHandler(UserStore store)
			: base(new JoinCampaignFightMessage(null), store)
		{
		}

		/// <summary>
		/// Refused for a level the data lacks, a level past the user's campaign (in the
		/// daily rift, any but the current level of the day's race), or no stamina (brought up to now
		/// first). Each monster of the level drops a shard at the level's rate, the first-time rate
		/// while the level is the user's current one.
		/// </summary>
		protected override string Apply(JoinCampaignFightMessage.RequestData request, UserData user, JoinCampaignFightMessage.ResponseData response)
		{
			Dictionary<int, CampaignLevelConfigData> levels;
			CampaignLevelConfigData level = null;
			if (Store.Levels.CampaignLevelConfigs.TryGetValue(request.LevelRace, out levels))
			{
				levels.TryGetValue(request.LevelOrder, out level);
			}
			bool daily = request.LevelRace >= GlobalCommon.CampaignRace.DailyMonday;
			bool reached = daily
				? request.LevelRace == user.DailyCampaign.Race && !user.DailyCampaign.Finished && request.LevelOrder == user.DailyCampaign.LevelOrder
				: request.LevelRace < user.Campaign.Race || request.LevelRace == user.Campaign.Race && request.LevelOrder <= user.Campaign.LevelOrder;
			if (level == null || !reached)
			{
				return "This level is not open.";
			}
			Store.RefillStamina(user);
			if (user.CurrentStamina <= 0)
			{
				return "You don't have enough stamina to start the battle";
			}

			// As the client's UserStaminaManager does: leaving full stamina starts the refill countdown.
			if (user.CurrentStamina >= GlobalCommon.UserFullStamina)
			{
				user.StaminaRefillCountDown = GlobalCommon.StaminaRefillTime;
			}
			user.CurrentStamina--;
			user.EquippedSetIndex = request.UsedSetIndex;
			// The set it fought with becomes the sent rows.
			SetRows(user, request.UsedSetIndex, request.FrontRowHeroes, request.BackRowHeroes);
			bool firstTime = daily || user.Campaign.Race == request.LevelRace && user.Campaign.LevelOrder == request.LevelOrder;
			int rate = firstTime ? level.FirstTimeElementShardDropRateOf10000 : level.ElementShardDropRateOf10000;
			CampaignFight fight = new CampaignFight
			{
				FightId = ++m_LastFightId,
				UserId = user.UserId,
				Race = request.LevelRace,
				LevelOrder = request.LevelOrder,
				UsedSetIndex = request.UsedSetIndex,
				FrontRowHeroes = request.FrontRowHeroes,
				BackRowHeroes = request.BackRowHeroes,
				ElementShardElement = level.ElementShardDropElement
			};
			int monsters = Store.Levels.GetMonsterCount(request.LevelRace, request.LevelOrder);
			for (int i = 0; i < monsters; i++)
			{
				fight.ElementShardDrops.Add(Store.Random.Next(10000) < rate);
			}
			Store.Fights[fight.FightId] = fight;

			response.FightId = fight.FightId;
			response.ElementShardElement = fight.ElementShardElement;
			response.MonsterElementShardDrops.AddRange(fight.ElementShardDrops);
			return null;
		}

		/// <summary>
		/// Makes the user's set hold the sent rows (hero ids by position), owned heroes only.
		/// </summary>
		public static void SetRows(UserData user, int setIndex, Dictionary<int, long> frontRowHeroes, Dictionary<int, long> backRowHeroes)
		{
			Dictionary<int, UserHeroData> frontRow, backRow;
			user.GetHeroesMapBySetIndex(setIndex, out frontRow, out backRow);
			frontRow.Clear();
			backRow.Clear();
			EquipOwned(user, setIndex, true, frontRowHeroes);
			EquipOwned(user, setIndex, false, backRowHeroes);
		}

		/// <summary>
		/// Puts each hero of the row the user owns in its position of the set.
		/// </summary>
		static void EquipOwned(UserData user, int setIndex, bool isFrontRow, Dictionary<int, long> row)
		{
			foreach (KeyValuePair<int, long> slot in row)
			{
				UserHeroData hero = user.InventoryHeroes.FirstOrDefault(h => h.HeroId == slot.Value);
				if (hero != null)
				{
					user.EquipHero(hero, setIndex, isFrontRow, slot.Key);
				}
			}
		}
	}
}
