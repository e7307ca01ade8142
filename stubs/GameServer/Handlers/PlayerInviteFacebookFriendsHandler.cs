// Server stand-in (replaces the game server's PlayerInviteFacebookFriends page): rewards the user's first invite of Facebook friends with diamonds.
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class PlayerInviteFacebookFriendsHandler : UserPageHandler<PlayerInviteFacebookFriendsMessage.RequestData, PlayerInviteFacebookFriendsMessage.ResponseData>
	{
		/// <summary>
		/// Diamonds for the first invite; later invites bring none.
		/// </summary>
		public const int FirstInviteDiamonds = 10;

		public PlayerInviteFacebookFriendsHandler(UserStore store)
			: base(new PlayerInviteFacebookFriendsMessage(null), store)
		{
		}

		protected override string Apply(PlayerInviteFacebookFriendsMessage.RequestData request, UserData user, PlayerInviteFacebookFriendsMessage.ResponseData response)
		{
			if (!user.FacebookInvitedFriends)
			{
				response.DiamondRewards = FirstInviteDiamonds;
				user.InventoryData.Diamond += FirstInviteDiamonds;
				user.FacebookInvitedFriends = true;
			}
			return null;
		}
	}
}
