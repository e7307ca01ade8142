// Server stand-in (replaces the game server's SetUserNickname page): keeps the nickname the user chose.
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class SetUserNicknameHandler : UserPageHandler<SetUserNicknameMessage.RequestData, SetUserNicknameMessage.ResponseData>
	{
		public SetUserNicknameHandler(UserStore store)
			: base(new SetUserNicknameMessage(null), store)
		{
		}

		protected override string Apply(SetUserNicknameMessage.RequestData request, UserData user, SetUserNicknameMessage.ResponseData response)
		{
			user.PlayerNickname = request.Nickname;
			return null;
		}
	}
}
