// Server stand-in (replaces the game server's RateTheApp page): marks that the user rated the app.
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class RateTheAppHandler : UserPageHandler<RateTheAppMessage.RequestData, RateTheAppMessage.ResponseData>
	{
		public RateTheAppHandler(UserStore store)
			: base(new RateTheAppMessage(null), store)
		{
		}

		protected override string Apply(RateTheAppMessage.RequestData request, UserData user, RateTheAppMessage.ResponseData response)
		{
			user.RatedUs = true;
			return null;
		}
	}
}
