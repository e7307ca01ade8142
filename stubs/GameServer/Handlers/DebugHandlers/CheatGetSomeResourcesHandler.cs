// Server stand-in (replaces the game server's DebugHandlers/CheatGetSomeResources page): adds a tester's stock of every resource to the user and answers the new totals.
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class CheatGetSomeResourcesHandler : UserPageHandler<CheatGetSomeResourcesMessage.RequestData, CheatGetSomeResourcesMessage.ResponseData>
	{
		public const int Gold = 10000;
		public const int Diamond = 1000;
		public const short Mythril = 100;
		public const short ElementShard = 100;

		public CheatGetSomeResourcesHandler(UserStore store)
			: base(new CheatGetSomeResourcesMessage(null), store)
		{
		}

		protected override string Apply(CheatGetSomeResourcesMessage.RequestData request, UserData user, CheatGetSomeResourcesMessage.ResponseData response)
		{
			Give(user);
			UserInventoryData inventory = user.InventoryData;
			response.Gold = inventory.Gold;
			response.Diamond = inventory.Diamond;
			response.Mythril = inventory.Mythril;
			response.ElementShardGold = inventory.ElementShardGold;
			response.ElementShardWood = inventory.ElementShardWood;
			response.ElementShardWater = inventory.ElementShardWater;
			response.ElementShardFire = inventory.ElementShardFire;
			response.ElementShardEarth = inventory.ElementShardEarth;
			return null;
		}

		public static void Give(UserData user)
		{
			UserInventoryData inventory = user.InventoryData;
			inventory.Gold += Gold;
			inventory.Diamond += Diamond;
			inventory.Mythril += Mythril;
			for (int element = 0; element < GlobalCommon.ElementCount; element++)
			{
				GlobalCommon.GemElement gem = (GlobalCommon.GemElement)element;
				inventory.SetElementShardCount(gem, (short)(inventory.GetElementShardCount(gem) + ElementShard));
			}
		}
	}
}
