// Server stand-in (replaces the game server's DebugHandlers/ResetUser page): the user starts again as a new one; a super account also gets a tester's resources and every playable hero.
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class ResetUserHandler : UserPageHandler<ResetUserMessage.RequestData, ResetUserMessage.ResponseData>
	{
		public ResetUserHandler(UserStore store)
			: base(new ResetUserMessage(null), store)
		{
		}

		protected override string Apply(ResetUserMessage.RequestData request, UserData user, ResetUserMessage.ResponseData response)
		{
			user = Store.ResetUser(user.UserId);
			if (request.ResetToSuperAccount)
			{
				CheatGetSomeResourcesHandler.Give(user);
				foreach (HeroOccupation occupation in Store.PlayableOccupations)
				{
					if (user.GetInventoryHeroCard(occupation.Name) == null)
					{
						user.AddHero(Store.NewHero(occupation, HeroTier.Common));
					}
				}
			}
			return null;
		}
	}
}
