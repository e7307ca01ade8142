// Server stand-in (replaces the game server's Login page): finds or creates the user, grants the day's daily bonus and opens the day's daily rift.
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class LoginHandler : PageHandler<LoginMessage.LoginMessageRequestData, LoginMessage.LoginMessageResponseData>
	{
		readonly UserStore m_Store;
		readonly System.Random m_Random = new System.Random();

		public LoginHandler(UserStore store)
			: base(new LoginMessage(null))
		{
			m_Store = store;
		}

		/// <summary>
		/// A user id of -1, or one the store does not know, gets a new user. The first login of a
		/// day advances the consecutive day count (a missed day, or the end of the bonus table,
		/// starts it again at 1) and brings that day's bonus and daily rift (Monday's race on a
		/// Monday); later logins that day bring no bonus. The stamina is brought up to now, the free
		/// gift's count-down is what is left to the user's next gift; the user's pending rewards travel in UserData.
		/// </summary>
		protected override LoginMessage.LoginMessageResponseData Answer(LoginMessage.LoginMessageRequestData request)
		{
			// The account the platform signed in comes first; a user without one takes it on.
			UserData user = m_Store.FindByPlatformId(request.PlatformSpecificUserId) ?? m_Store.Find(request.UserId);
			if (user == null)
			{
				user = m_Store.CreateUser(request.PlatformSpecificUserId);
			}
			else if (user.PlatformSpecificUserId == string.Empty)
			{
				user.PlatformSpecificUserId = request.PlatformSpecificUserId ?? string.Empty;
			}
			DateTime today = m_Store.Today();
			DateTime lastDay;
			bool loggedInBefore = m_Store.LastLoginDays.TryGetValue(user.UserId, out lastDay);
			List<ClientRewardBase> bonus = new List<ClientRewardBase>();
			if (!loggedInBefore || lastDay < today)
			{
				bool consecutive = loggedInBefore && lastDay == today.AddDays(-1) && user.ConsequtiveLoginDayCount < DailyBonus.DailyBonusTable.Count;
				user.ConsequtiveLoginDayCount = consecutive ? user.ConsequtiveLoginDayCount + 1 : 1;
				foreach (var item in DailyBonus.DailyBonusTable[user.ConsequtiveLoginDayCount])
				{
					ClientRewardBase reward = CreateReward(user, item.Item1, item.Item2);
					if (reward != null)
					{
						bonus.Add(reward);
					}
				}
				// Each day has its own daily rift, from its first level.
				user.DailyCampaign = new DailyCampaignData
				{
					Race = GlobalCommon.CampaignRace.DailyMonday + ((int)today.DayOfWeek + 6) % 7,
					LevelOrder = 1
				};
			}
			m_Store.RefillStamina(user);
			DateTime now = m_Store.Now();
			DateTime nextFreeGift;
			user.FreeGiftCountDown = m_Store.NextFreeGifts.TryGetValue(user.UserId, out nextFreeGift) && nextFreeGift > now ? nextFreeGift - now : TimeSpan.Zero;
			// The rift closes at midnight.
			user.DailyCampaign.CountDown = TimeSpan.FromDays(1) - now.TimeOfDay;
			m_Store.LastLoginDays[user.UserId] = today;

			LoginMessage.LoginMessageResponseData response = new LoginMessage.LoginMessageResponseData();
			// The reply holds the user as before the bonus, since the client's daily bonus screen
			// grants it on close; the stored user has it at once.
			response.UserData = UserStore.Copy(user);
			response.DailyBonus = bonus;
			foreach (ClientRewardBase reward in bonus)
			{
				reward.Reward(user);
			}
			return response;
		}

		/// <summary>
		/// Null for a random hero card when the hero data has no playable hero.
		/// </summary>
		ClientRewardBase CreateReward(UserData user, DailyBonus.DailyBonusType type, int quantity)
		{
			switch (type)
			{
				case DailyBonus.DailyBonusType.Gold:
					return new ClientRewardGold { Quantity = quantity };
				case DailyBonus.DailyBonusType.Diamond:
					return new ClientRewardDiamond { Quantity = quantity };
				case DailyBonus.DailyBonusType.Mythril:
					return new ClientRewardMythril { Quantity = quantity };
				case DailyBonus.DailyBonusType.RandomHeroCard:
					List<HeroOccupation> occupations = m_Store.PlayableOccupations.ToList();
					if (occupations.Count == 0)
					{
						return null;
					}
					return m_Store.HeroCardReward(user, occupations.SelectRandomElement(m_Random), quantity);
				default:
					// The shard types follow the elements' order: Gold, Wood, Water, Fire, Earth.
					return new ClientRewardElementShard
					{
						Element = (GlobalCommon.GemElement)(type - DailyBonus.DailyBonusType.ElementShardGold),
						Quantity = quantity
					};
			}
		}
	}
}
