// Server stand-in (replaces the game server's shop pages: ExchangeDiamondForProduct, ValidateInGamePurchaseReceipt, GetRewardsAfterWatchingAds): prices and contents from PurchaseCommon, rewards applied to the stored user.
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	/// <summary>
	/// Rewards the shop pages make, as the client's reward classes carry them.
	/// </summary>
	public static class ShopRewards
	{
		static readonly System.Random s_Random = new System.Random();

		/// <summary>
		/// count cards of random playable heroes, one reward per hero (new to the user or more cards).
		/// </summary>
		public static List<ClientRewardBase> HeroCards(UserStore store, UserData user, int count)
		{
			List<HeroOccupation> occupations = store.PlayableOccupations.ToList();
			if (occupations.Count == 0)
			{
				return new List<ClientRewardBase>();
			}
			return Enumerable.Range(0, count).Select(i => occupations.SelectRandomElement(s_Random)).GroupBy(o => o)
				.Select(group => (ClientRewardBase)store.HeroCardReward(user, group.Key, group.Count())).ToList();
		}

		public static GlobalCommon.GemElement RandomElement()
		{
			return (GlobalCommon.GemElement)s_Random.Next(GlobalCommon.ElementCount);
		}

		/// <summary>
		/// Applies the rewards to the stored user as the client does; a copy, so that the answer
		/// keeps its own objects.
		/// </summary>
		public static void Apply(UserData user, IEnumerable<ClientRewardBase> rewards)
		{
			foreach (ClientRewardBase reward in rewards)
			{
				ClientRewardBase copy = ClientRewardBase.CreateReward(reward.GetType().Name);
				System.IO.MemoryStream stream = new System.IO.MemoryStream();
				System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream);
				reward.Serialize(writer);
				writer.Flush();
				stream.Position = 0;
				copy.Deserialize(new System.IO.BinaryReader(stream));
				copy.Reward(user);
			}
		}
	}

	/// <summary>
	/// Diamonds for a pack of PurchaseCommon: its price, its contents plus bonus. Refused when the
	/// price isn't there or the user's diamonds don't reach it.
	/// </summary>
	public class ExchangeDiamondForProductHandler : UserPageHandler<ExchangeDiamondForProductMessage.RequestData, ExchangeDiamondForProductMessage.ResponseData>
	{

		public ExchangeDiamondForProductHandler(UserStore store)
			: base(new ExchangeDiamondForProductMessage(null), store)
		{
		}

		protected override string Apply(ExchangeDiamondForProductMessage.RequestData request, UserData user, ExchangeDiamondForProductMessage.ResponseData response)
		{
			PurchaseCommon.ExchangeProductType type = request.ProductType;
			int price, contents, bonus;
			if (!PurchaseCommon.ExchangeProductPriceMap.TryGetValue(type, out price) ||
				!PurchaseCommon.ExchangeProductContentMap.TryGetValue(type, out contents))
			{
				return "This product can't be bought.";
			}
			if (user.InventoryData.Diamond < price)
			{
				return "You don't have enough diamond.";
			}
			PurchaseCommon.ExchangeProductBonusContentMap.TryGetValue(type, out bonus);
			int quantity = contents + bonus;

			ClientRewardBase reward;
			string name = type.ToString();
			if (name.StartsWith("GoldPack"))
			{
				reward = new PurchasedItemGoldPack { Quantity = quantity, DiamondCost = price };
			}
			else if (name.StartsWith("CardPack"))
			{
				reward = new PurchasedItemHeroCardPack { HeroCards = ShopRewards.HeroCards(Store, user, quantity), DiamondCost = price };
			}
			else if (name.StartsWith("ElementShardPack"))
			{
				// The shards are shared evenly among the elements, the rest to the first ones.
				PurchasedItemElementShardPack pack = new PurchasedItemElementShardPack { DiamondCost = price };
				for (int element = 0; element < GlobalCommon.ElementCount; element++)
				{
					int share = quantity / GlobalCommon.ElementCount + (element < quantity % GlobalCommon.ElementCount ? 1 : 0);
					pack.ElementShards.Add(new ClientRewardElementShard { Element = (GlobalCommon.GemElement)element, Quantity = share });
				}
				reward = pack;
			}
			else
			{
				// A refill is a full stamina bar, added to what the user has (it may go above full).
				reward = new PurchasedItemStamina { Stamina = GlobalCommon.UserFullStamina * quantity, DiamondCost = price };
			}

			// The stamina pack's own Reward goes through the client's stamina manager; here the
			// stamina reward and the cost apply to the stored user.
			PurchasedItemStamina stamina = reward as PurchasedItemStamina;
			if (stamina != null)
			{
				new ClientRewardStamina { Stamina = stamina.Stamina }.Reward(user);
				user.InventoryData.Diamond -= price;
			}
			else
			{
				ShopRewards.Apply(user, new[] { reward });
			}
			response.Reward = reward;
			return null;
		}
	}

	/// <summary>
	/// A store purchase: the product must be one of PurchaseCommon's, the transaction not seen before,
	/// and the receipt must name that transaction. A diamond pack gives its diamonds, the starter pack
	/// its robot hero card.
	/// </summary>
	public class ValidateInGamePurchaseReceiptHandler : UserPageHandler<ValidateInGamePurchaseReceiptMessage.RequestData, ValidateInGamePurchaseReceiptMessage.ResponseData>
	{
		/// <summary>
		/// Diamonds in each pack: a base of 100 per step, and the bonus the shop names for the pack.
		/// </summary>
		static readonly Dictionary<PurchaseCommon.RealMoneyProductType, int> DiamondPacks = new Dictionary<PurchaseCommon.RealMoneyProductType, int>
		{
			{ PurchaseCommon.RealMoneyProductType.DiamondPack1, 100 },
			{ PurchaseCommon.RealMoneyProductType.DiamondPack2, 220 },
			{ PurchaseCommon.RealMoneyProductType.DiamondPack3, 345 },
			{ PurchaseCommon.RealMoneyProductType.DiamondPack4, 480 },
			{ PurchaseCommon.RealMoneyProductType.DiamondPack5, 625 },
			{ PurchaseCommon.RealMoneyProductType.DiamondPack6, 780 },
		};

		const string StarterRobotOccupation = "Player Hero HW2GO Robot";

		readonly HashSet<string> m_Transactions = new HashSet<string>();

		public ValidateInGamePurchaseReceiptHandler(UserStore store)
			: base(new ValidateInGamePurchaseReceiptMessage(null), store)
		{
		}

		protected override string Apply(ValidateInGamePurchaseReceiptMessage.RequestData request, UserData user, ValidateInGamePurchaseReceiptMessage.ResponseData response)
		{
			PurchaseCommon.RealMoneyProductType product = Enum.GetValues(typeof(PurchaseCommon.RealMoneyProductType)).Cast<PurchaseCommon.RealMoneyProductType>()
				.FirstOrDefault(p => PurchaseCommon.GetProductIdentifier(p) == request.ProductIdentifier);
			if (PurchaseCommon.GetProductIdentifier(product) != request.ProductIdentifier || request.Quantity < 1)
			{
				return "Unknown product.";
			}
			if (string.IsNullOrEmpty(request.TransactionIdentifier) || m_Transactions.Contains(request.TransactionIdentifier) ||
				!request.ReceiptPayload.Contains("\"" + request.TransactionIdentifier + "\""))
			{
				return "The receipt is not valid.";
			}

			List<ClientRewardBase> items = new List<ClientRewardBase>();
			if (product == PurchaseCommon.RealMoneyProductType.StarterRobotCardPack)
			{
				HeroOccupation robot = Store.Heroes.Occupations.FirstOrDefault(o => o.Name == StarterRobotOccupation);
				if (robot == null)
				{
					return "The starter pack's hero is not in the hero data.";
				}
				items.Add(Store.HeroCardReward(user, robot, 1));
			}
			else
			{
				items.Add(new PurchasedItemDiamondPack { Quantity = DiamondPacks[product] * request.Quantity });
			}

			m_Transactions.Add(request.TransactionIdentifier);
			ShopRewards.Apply(user, items);
			response.PurchasedItems = items;
			return null;
		}
	}

	/// <summary>
	/// The free gift of a watched ad: a random hero card, element shards and Mythril, once per
	/// GlobalCommon.FreeGiftInterval; the answer gives the count-down to the next one.
	/// </summary>
	public class GetRewardsAfterWatchingAdsHandler : UserPageHandler<GetRewardsAfterWatchingAdsMessage.RequestData, GetRewardsAfterWatchingAdsMessage.ResponseData>
	{
		const int ElementShards = 2;
		const int Mythril = 2;

		public GetRewardsAfterWatchingAdsHandler(UserStore store)
			: base(new GetRewardsAfterWatchingAdsMessage(null), store)
		{
		}

		protected override string Apply(GetRewardsAfterWatchingAdsMessage.RequestData request, UserData user, GetRewardsAfterWatchingAdsMessage.ResponseData response)
		{
			DateTime now = Store.Now();
			DateTime next;
			if (Store.NextFreeGifts.TryGetValue(user.UserId, out next) && next > now)
			{
				return "The free gift is not ready yet.";
			}

			List<ClientRewardBase> rewards = ShopRewards.HeroCards(Store, user, 1);
			rewards.Add(new ClientRewardElementShard { Element = ShopRewards.RandomElement(), Quantity = ElementShards });
			rewards.Add(new ClientRewardMythril { Quantity = Mythril });
			ShopRewards.Apply(user, rewards);

			Store.NextFreeGifts[user.UserId] = now + GlobalCommon.FreeGiftInterval;
			user.FreeGiftCountDown = GlobalCommon.FreeGiftInterval;
			response.NextFreeGiftCountDown = GlobalCommon.FreeGiftInterval;
			response.Rewards = rewards;
			return null;
		}
	}
}
