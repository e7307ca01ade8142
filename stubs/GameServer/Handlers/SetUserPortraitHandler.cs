// Server stand-in (replaces the game server's SetUserPortrait page): keeps the portrait the user chose and answers with it.
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class SetUserPortraitHandler : UserPageHandler<SetUserPortraitMessage.RequestData, SetUserPortraitMessage.ResponseData>
	{
		public SetUserPortraitHandler(UserStore store)
			: base(new SetUserPortraitMessage(null), store)
		{
		}

		protected override string Apply(SetUserPortraitMessage.RequestData request, UserData user, SetUserPortraitMessage.ResponseData response)
		{
			user.PortraitId = request.PortraitId;
			response.NewPortraitId = user.PortraitId;
			return null;
		}
	}
}
