// Server stand-in (replaces the game server's CheckForUpdate page): compares the client's version with the server's own.
using SellaRo.Assets.Scripts.Common.HttpMessages;

namespace GameServer
{
	public class CheckForUpdateHandler : PageHandler<CheckForUpdateMessage.RequestData, CheckForUpdateMessage.ResponseData>
	{
		readonly UserStore m_Store;

		public CheckForUpdateHandler(UserStore store)
			: base(new CheckForUpdateMessage(null))
		{
			m_Store = store;
		}

		/// <summary>
		/// The request carries major and minor only: the client must update when that pair is
		/// lower than the server's.
		/// </summary>
		protected override CheckForUpdateMessage.ResponseData Answer(CheckForUpdateMessage.RequestData request)
		{
			CheckForUpdateMessage.ResponseData response = new CheckForUpdateMessage.ResponseData();
			response.NeedUpdate = request.ClientMajorVersion < m_Store.MajorVersion ||
				(request.ClientMajorVersion == m_Store.MajorVersion && request.ClientMinorVersion < m_Store.MinorVersion);
			return response;
		}
	}
}
