// Server stand-in (replaces the game server's ConnectFacebook page): keeps the Facebook account the user connected.
using System.Linq;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class ConnectFacebookHandler : UserPageHandler<ConnectFacebookMessage.RequestData, ConnectFacebookMessage.ResponseData>
	{
		public ConnectFacebookHandler(UserStore store)
			: base(new ConnectFacebookMessage(null), store)
		{
		}

		/// <summary>
		/// There is no Facebook here to check the token with: an account needs an id and a token,
		/// and is refused when another user connected it first.
		/// </summary>
		protected override string Apply(ConnectFacebookMessage.RequestData request, UserData user, ConnectFacebookMessage.ResponseData response)
		{
			if (string.IsNullOrEmpty(request.FacebookId) || string.IsNullOrEmpty(request.AccessToken))
			{
				return "No Facebook account signed in.";
			}
			if (Store.FacebookIds.Any(c => c.Value == request.FacebookId && c.Key != user.UserId))
			{
				return "This Facebook account is connected to another user.";
			}
			Store.FacebookIds[user.UserId] = request.FacebookId;
			return null;
		}
	}
}
