// Server stand-in (replaces the game server's DebugHandlers/SetUserCampaignProgress page): moves the user's campaign to the race and level asked.
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class SetUserCampaignProgressHandler : UserPageHandler<SetUserCampaignProgressMessage.RequestData, SetUserCampaignProgressMessage.ResponseData>
	{
		public SetUserCampaignProgressHandler(UserStore store)
			: base(new SetUserCampaignProgressMessage(null), store)
		{
		}

		/// <summary>
		/// The client checks the level order against its level list; a level order under 1 is refused here.
		/// </summary>
		protected override string Apply(SetUserCampaignProgressMessage.RequestData request, UserData user, SetUserCampaignProgressMessage.ResponseData response)
		{
			if (request.LevelOrder < 1)
			{
				return "No level " + request.LevelOrder;
			}
			user.Campaign.Race = request.Race;
			user.Campaign.LevelOrder = request.LevelOrder;
			response.NewRace = user.Campaign.Race;
			response.NewLevelOrder = user.Campaign.LevelOrder;
			return null;
		}
	}
}
