// Server stand-in (replaces the game server's DebugHandlers/CheatJoinDailyCampaign page): puts the user in the daily race and level asked, not finished.
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class CheatJoinDailyCampaignHandler : UserPageHandler<CheatJoinDailyCampaignMessage.RequestData, CheatJoinDailyCampaignMessage.ResponseData>
	{
		public CheatJoinDailyCampaignHandler(UserStore store)
			: base(new CheatJoinDailyCampaignMessage(null), store)
		{
		}

		protected override CheatJoinDailyCampaignMessage.ResponseData Answer(CheatJoinDailyCampaignMessage.RequestData request)
		{
			CheatJoinDailyCampaignMessage.ResponseData response = base.Answer(request);
			// The reply carries a record even when refused.
			response.DailyCampaignData = response.DailyCampaignData ?? new DailyCampaignData();
			return response;
		}

		protected override string Apply(CheatJoinDailyCampaignMessage.RequestData request, UserData user, CheatJoinDailyCampaignMessage.ResponseData response)
		{
			response.DailyCampaignData = user.DailyCampaign;
			if (request.LevelOrder < 1)
			{
				return "No level " + request.LevelOrder;
			}
			user.DailyCampaign.Race = request.Race;
			user.DailyCampaign.LevelOrder = request.LevelOrder;
			user.DailyCampaign.Finished = false;
			return null;
		}
	}
}
