// Server stand-in (replaces the game server's UploadUserGamePlayStats page): keeps each user's last game stats.
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class UploadUserGamePlayStatsHandler : UserPageHandler<UploadUserGamePlayStatsMessage.RequestData, UploadUserGamePlayStatsMessage.ResponseData>
	{
		public UploadUserGamePlayStatsHandler(UserStore store)
			: base(new UploadUserGamePlayStatsMessage(null), store)
		{
		}

		protected override string Apply(UploadUserGamePlayStatsMessage.RequestData request, UserData user, UploadUserGamePlayStatsMessage.ResponseData response)
		{
			Store.LastGameStats[user.UserId] = request.LastGameStats;
			return null;
		}
	}
}
