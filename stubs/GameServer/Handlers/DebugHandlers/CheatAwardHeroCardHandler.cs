// Server stand-in (replaces the game server's DebugHandlers/CheatAwardHeroCard page): gives the user the cards of the hero asked and answers them as rewards.
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class CheatAwardHeroCardHandler : UserPageHandler<CheatAwardHeroCardMessage.RequestData, CheatAwardHeroCardMessage.ResponseData>
	{
		public CheatAwardHeroCardHandler(UserStore store)
			: base(new CheatAwardHeroCardMessage(null), store)
		{
		}

		/// <summary>
		/// A hero the user has not got comes as a new Common card with the cards beyond the first; one already owned adds Count to its cards.
		/// </summary>
		protected override string Apply(CheatAwardHeroCardMessage.RequestData request, UserData user, CheatAwardHeroCardMessage.ResponseData response)
		{
			HeroOccupation occupation;
			Store.Heroes.OccupationMap.TryGetValue(request.HeroOccupationName ?? string.Empty, out occupation);
			if (occupation == null || occupation.IsMonster || request.Count <= 0)
			{
				return "No hero card " + request.HeroOccupationName + " x" + request.Count;
			}
			ClientRewardHeroCard reward = Store.HeroCardReward(user, occupation, request.Count);
			reward.Reward(user);
			response.Rewards.Add(reward);
			return null;
		}
	}
}
