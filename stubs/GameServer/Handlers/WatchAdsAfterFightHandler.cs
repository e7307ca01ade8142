// Server stand-in (replaces the game server's WatchAdsAfterFight page): gives the user the extra reward its fight's end offered.
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class WatchAdsAfterFightHandler : UserPageHandler<WatchAdsAfterFightMessage.RequestData, WatchAdsAfterFightMessage.ResponseData>
	{
		public WatchAdsAfterFightHandler(UserStore store)
			: base(new WatchAdsAfterFightMessage(null), store)
		{
		}

		/// <summary>
		/// Each extra reward is given once, and only to the user whose fight offered it.
		/// </summary>
		protected override string Apply(WatchAdsAfterFightMessage.RequestData request, UserData user, WatchAdsAfterFightMessage.ResponseData response)
		{
			KeyValuePair<long, ClientRewardBase> extra;
			if (!Store.ExtraRewards.TryGetValue(request.ExtraRewardId, out extra) || extra.Key != user.UserId)
			{
				return "The reward is not found.";
			}
			Store.ExtraRewards.Remove(request.ExtraRewardId);
			extra.Value.Reward(user);
			return null;
		}
	}
}
