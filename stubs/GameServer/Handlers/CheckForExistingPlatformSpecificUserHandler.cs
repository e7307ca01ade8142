// Server stand-in (replaces the game server's CheckForExistingPlatformSpecificUser page): tells whether a user signed in with this platform account.
using SellaRo.Assets.Scripts.Common.HttpMessages;

namespace GameServer
{
	public class CheckForExistingPlatformSpecificUserHandler : PageHandler<CheckForExistingPlatformSpecificUserMessage.RequestData, CheckForExistingPlatformSpecificUserMessage.ResponseData>
	{
		readonly UserStore m_Store;

		public CheckForExistingPlatformSpecificUserHandler(UserStore store)
			: base(new CheckForExistingPlatformSpecificUserMessage(null))
		{
			m_Store = store;
		}

		protected override CheckForExistingPlatformSpecificUserMessage.ResponseData Answer(CheckForExistingPlatformSpecificUserMessage.RequestData request)
		{
			CheckForExistingPlatformSpecificUserMessage.ResponseData response = new CheckForExistingPlatformSpecificUserMessage.ResponseData();
			response.UserExisted = m_Store.FindByPlatformId(request.PlatformSpecificUserId) != null;
			return response;
		}
	}
}
