// Server stand-in (replaces the game server's ClaimPendingUserReward page): grants the user's pending rewards the client claims and drops them from the list.
using System.Linq;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class ClaimPendingUserRewardHandler : UserPageHandler<ClaimPendingUserRewardMessage.RequestData, ClaimPendingUserRewardMessage.ResponseData>
	{
		public ClaimPendingUserRewardHandler(UserStore store)
			: base(new ClaimPendingUserRewardMessage(null), store)
		{
		}

		/// <summary>
		/// Ids the user has no pending reward for are skipped; the reply lists what was granted.
		/// </summary>
		protected override string Apply(ClaimPendingUserRewardMessage.RequestData request, UserData user, ClaimPendingUserRewardMessage.ResponseData response)
		{
			foreach (int id in request.PendingRewardIds)
			{
				UserPendingRewardData pending = user.UserPendingRewards.FirstOrDefault(r => r.Id == id);
				if (pending == null)
				{
					continue;
				}
				ClientRewardBase reward = CreateReward(user, pending);
				reward.Reward(user);
				response.Rewards.Add(reward);
				user.UserPendingRewards.Remove(pending);
			}
			return null;
		}

		/// <summary>
		/// A hero card reward names its occupation in RewardTypeExtra.
		/// </summary>
		ClientRewardBase CreateReward(UserData user, UserPendingRewardData pending)
		{
			switch (pending.RewardType)
			{
				case ClientRewardBase.RewardType.Gold:
					return new ClientRewardGold { Quantity = pending.Quantity };
				case ClientRewardBase.RewardType.Diamond:
					return new ClientRewardDiamond { Quantity = pending.Quantity };
				case ClientRewardBase.RewardType.Mythril:
					return new ClientRewardMythril { Quantity = pending.Quantity };
				case ClientRewardBase.RewardType.HeroCard:
					return Store.HeroCardReward(user, Store.Heroes.GetHeroOccupation(pending.RewardTypeExtra), pending.Quantity);
				case ClientRewardBase.RewardType.Stamina:
					return new ClientRewardStamina { Stamina = pending.Quantity };
				default:
					// The shard types follow the elements' order: Gold, Wood, Water, Fire, Earth.
					return new ClientRewardElementShard
					{
						Element = (GlobalCommon.GemElement)(pending.RewardType - ClientRewardBase.RewardType.ElementShardGold),
						Quantity = pending.Quantity
					};
			}
		}
	}
}
