// Server stand-in (replaces the game server's WatchAdsAfterFight page): gives the user the extra reward its fight's end offered.
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class WatchAdsAfterFightHandler : PageHandler<WatchAdsAfterFightMessage.RequestData, WatchAdsAfterFightMessage.ResponseData>
	{
		readonly UserStore m_Store;

		public WatchAdsAfterFightHandler(UserStore store)
			: base(new WatchAdsAfterFightMessage(null))
		{
			m_Store = store;
		}

		/// <summary>
		/// Each extra reward is given once, and only to the user whose fight offered it.
		/// </summary>
		protected override WatchAdsAfterFightMessage.ResponseData Answer(WatchAdsAfterFightMessage.RequestData request)
		{
			WatchAdsAfterFightMessage.ResponseData response = new WatchAdsAfterFightMessage.ResponseData();
			KeyValuePair<long, ClientRewardBase> extra;
			UserData user = m_Store.Find(request.UserId);
			if (user == null || !m_Store.ExtraRewards.TryGetValue(request.ExtraRewardId, out extra) || extra.Key != user.UserId)
			{
				response.Result = false;
				response.ErrorMessage = "The reward is not found.";
				return response;
			}
			m_Store.ExtraRewards.Remove(request.ExtraRewardId);
			extra.Value.Reward(user);
			return response;
		}
	}
}
