// Server stand-in (replaces the game server's SaveEquippedHeroes page): keeps the rows of the set the user changed.
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class SaveEquippedHeroesHandler : UserPageHandler<SaveEquippedHeroesMessage.RequestData, SaveEquippedHeroesMessage.ResponseData>
	{
		public SaveEquippedHeroesHandler(UserStore store)
			: base(new SaveEquippedHeroesMessage(null), store)
		{
		}

		protected override string Apply(SaveEquippedHeroesMessage.RequestData request, UserData user, SaveEquippedHeroesMessage.ResponseData response)
		{
			JoinCampaignFightHandler.SetRows(user, request.SetIndex, request.FrontRowHeroes, request.BackRowHeroes);
			return null;
		}
	}
}
