// Server stand-in (replaces the game server's UploadUserGamePlayStats page): keeps each user's last game stats.
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.HttpMessages;

namespace GameServer
{
	public class UploadUserGamePlayStatsHandler : PageHandler<UploadUserGamePlayStatsMessage.RequestData, UploadUserGamePlayStatsMessage.ResponseData>
	{
		readonly UserStore m_Store;

		public UploadUserGamePlayStatsHandler(UserStore store)
			: base(new UploadUserGamePlayStatsMessage(null))
		{
			m_Store = store;
		}

		protected override UploadUserGamePlayStatsMessage.ResponseData Answer(UploadUserGamePlayStatsMessage.RequestData request)
		{
			UploadUserGamePlayStatsMessage.ResponseData response = new UploadUserGamePlayStatsMessage.ResponseData();
			if (m_Store.Find(request.UserId) == null)
			{
				response.Result = false;
				response.ErrorMessage = "The user is not found.";
				return response;
			}
			m_Store.LastGameStats[request.UserId] = request.LastGameStats;
			return response;
		}
	}
}
