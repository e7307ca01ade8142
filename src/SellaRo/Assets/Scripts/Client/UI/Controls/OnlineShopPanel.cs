/*
 * Lists shop offers under three toggles: real-money diamond packs from the store purchaser, and
 * diamond-exchange goods (stamina refill, gold packs, element shard packs, hero card packs). Start
 * subscribes to the static UnityPurchaser events and either initializes the purchaser or reuses
 * its existing instance; OnDestroy removes those subscriptions. Each tab clears ProductsParent,
 * rebuilds its product panels and wires their BuyClicked to either a store purchase or an HTTP
 * exchange request, each returned as a PendingAction that a LoadingCircle displays. Update
 * refreshes the free-gift countdown on the watch-ads button about once per second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using static SellaRo.Assets.Scripts.Common.PurchaseCommon;
using SellaRo.Assets.Scripts.Common.User;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static Common.Assets.Scripts.Common.GlobalCommon;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
	public class OnlineShopPanel : MainScreen.SubPanel
	{
		/// <summary>
		/// Read and reset by OnExchangeDiamondSuccess, so a true value affects only the success
		/// screen of the next successful diamond exchange.
		/// </summary>
		[HideInInspector]
		public bool NextPurchaseShowBackToInventoryTutorial;

		public GameObject LocalLoadingCircle;
		public GameObject ProductsParent;
		public Button ButtonWatchAds;
		public TMP_Text ButtonWatchAdsText;
		public Toggle DiamondPackToggle;
		public Toggle ResourcesToggle;
		public Toggle HeroCardPackToggle;

		public GameObject DiamondNotAvailablePanel;

		/// <summary>
		/// Set when a store purchase or diamond exchange starts; cleared by OnPurchaseSuccess,
		/// OnPurchaseFailed and OnNetworkError, which ends the wait loop in DoBuyRealMoneyProduct.
		/// </summary>
		private bool _purchaseInProgress;
		/// <summary>
		/// Starts empty so the tabs can run before the purchaser has initialized; replaced in
		/// PurchaserInitialized.
		/// </summary>
		private Product[] _products = new Product[0];
		/// <summary>
		/// Frame time accumulated by Update for its once-a-second countdown refresh.
		/// </summary>
		private float _timeInterval;
		/// <summary>
		/// Width of one grid cell; the resource and diamond tabs lay out three such columns, the
		/// hero tab one column three widths wide.
		/// </summary>
		private float _columnWidth;

		private ExchangeProductType _productType;	//for analytics purpose

		private void Awake()
		{
			// Captured in Awake, before any tab rewrites cellSize, so later tabs can restore the
			// prefab's single-column width.
			_columnWidth = ProductsParent.GetComponent<GridLayoutGroup>().cellSize.x;
		}

		private void Start ()
		{
			ButtonWatchAds.onClick.AddListener(OnButtonWatchAdsClicked);
			
			// Set before the listeners are added, so this does not call ShowHeroPacks; the hero
			// list is built once products are known in PurchaserInitialized.
			HeroCardPackToggle.isOn = true;

			DiamondPackToggle.onValueChanged.AddListener(ShowDiamondPacks);
			ResourcesToggle.onValueChanged.AddListener(ShowResources);
			HeroCardPackToggle.onValueChanged.AddListener(ShowHeroPacks);

			UnityPurchaser.PurchaseFailedHandler += OnPurchaseFailed;
			UnityPurchaser.PurchaseSuccessHandler += OnPurchaseSuccess;
			UnityPurchaser.InitializeFailedHandler += PurchaserInitializeFailed;
			UnityPurchaser.InitializedHandler += PurchaserInitialized;
			UnityPurchaser.NetworkErrorHandler += OnNetworkError;
			UnityPurchaser.LogHandler += Log;
			UnityPurchaser.UserId = ClientUserDataManager.Instance.UserData.UserId;

			// With an existing instance the initialized handler is called directly, so products
			// are loaded without waiting for an event.
			if (UnityPurchaser.Instance == null)
			{
				UnityPurchaser.Initialize();
			}
			else
			{
				PurchaserInitialized(UnityPurchaser.Instance);
				LocalLoadingCircle.SetActive(false);
			}

			SetNextFreeGiftCountDownText(ClientUserDataManager.Instance.UserData);
		}
		
		/// <summary>
		/// The purchaser events are static and would otherwise keep calling into this destroyed
		/// panel.
		/// </summary>
		private void OnDestroy()
		{
			UnityPurchaser.PurchaseFailedHandler -= OnPurchaseFailed;
			UnityPurchaser.PurchaseSuccessHandler -= OnPurchaseSuccess;
			UnityPurchaser.InitializeFailedHandler -= PurchaserInitializeFailed;
			UnityPurchaser.InitializedHandler -= PurchaserInitialized;
			UnityPurchaser.NetworkErrorHandler -= OnNetworkError;
			UnityPurchaser.LogHandler -= Log;
		}

		private void OnPurchaseFailed(Product product, string error)
		{
			_purchaseInProgress = false;
			Debug.LogWarning(string.Format("Purchase {0} failed! {1}", product.metadata.localizedDescription, error));
			ScreenStack.Instance.PopupNoCloseButton("Purchase failed! " + error, "OK");
		}

		private void OnPurchaseSuccess(Product product, List<ClientRewardBase> purchasedItems)
		{
			_purchaseInProgress = false;
			// Exactly one reward is expected; any other count throws after the in-progress flag
			// has already been cleared.
			if (purchasedItems.Count != 1)
			{
				throw new Exception("Strange?! Purchased item count should always be 1.");
			}

			var item = purchasedItems[0];

			ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<PurchaseSuccessScreen>("Screens/PurchaseSuccessScreen/Screen", screen =>
			{
				// The last dot-separated segment of the store id is compared with the lowercased
				// enum name, e.g. "a.b.starterrobotcardpack" yields "starterrobotcardpack" and
				// sets the refresh flag.
				var productTypeStr = product.definition.id.Split('.').Last();
				screen.RefreshOnlineShopPanelProductPanels = 
					productTypeStr == RealMoneyProductType.StarterRobotCardPack.ToString().ToLower();
				screen.Rewards = new List<ClientRewardBase> {item};
			}));

			Debug.Log("You got " + item.ToString());
		}

		private void PurchaserInitializeFailed(InitializationFailureReason reason)
		{
			LocalLoadingCircle.SetActive(false);
			Debug.LogWarning("Unity purchaser initialize failed! " + reason);
		}

		private void PurchaserInitialized(UnityPurchaser purchaser)
		{
			LocalLoadingCircle.SetActive(false);
			// Once products are known the hero tab is rebuilt as the default view.
			_products = purchaser.GetAllProducts();
			ShowHeroPacks(true);
		}

		private PendingAction BuyRealMoneyProduct(Product product)
		{
			// The flag is raised before the action runs so the coroutine below waits until a
			// purchaser callback clears it.
			_purchaseInProgress = true;
			return PendingAction.CreateNewWithGenericArg<Product>("Buying product", DoBuyRealMoneyProduct,null, product);
		}

		private IEnumerator DoBuyRealMoneyProduct(Product product)
		{
			UnityPurchaser.Instance.PurchaseProduct(product.definition.id);
			// Yields one frame per check, keeping the pending action, and with it the loading
			// circle, alive until the outcome arrives.
			while (_purchaseInProgress)
			{
				yield return null;
			}
		}

		/// <summary>
		/// A product with no price entry is treated like an unaffordable one: e.g. price 50 with 30
		/// diamonds, or no price at all, both show the popup and return false.
		/// </summary>
		private bool ValidateExchangeDiamondRequest(IDiamondExchangeProduct productGoldPack)
		{
			if (!ExchangeProductPriceMap.ContainsKey(productGoldPack.ProductType) ||
				ExchangeProductPriceMap[productGoldPack.ProductType] > ClientUserDataManager.Instance.UserData.InventoryData.Diamond)
			{
				ScreenStack.Instance.PopupNoCloseButton("You don't have enough diamond.", "OK");
				return false;
			}
			return true;
		}

		private PendingAction ExchangeDiamondForProduct(ExchangeProductType productType)
		{
			_purchaseInProgress = true;
			var userData = ClientUserDataManager.Instance.UserData;
			var data = new ExchangeDiamondForProductMessage.RequestData
			{
				UserId = userData.UserId,
				ProductType = productType
			};
			var message = new ExchangeDiamondForProductMessage(data);
			// Kept so OnExchangeDiamondSuccess can report which product was bought.
			_productType = productType;	//for analytics purpose
			// The returned action ends with the HTTP exchange; the response goes to
			// OnExchangeDiamondSuccess and errors to OnNetworkError.
			return HttpMessageManager.SendHttpMessage(message, OnExchangeDiamondSuccess, OnNetworkError);
		}

		private void OnExchangeDiamondSuccess(ExchangeDiamondForProductMessage.ResponseData response)
		{
			AnalyticsEventHelper.DiamondSpent(_productType);
			AnalyticsEventHelper.ProductPurchased(_productType);

			ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<PurchaseSuccessScreen>("Screens/PurchaseSuccessScreen/Screen", 
				screen =>
			    {
					screen.Rewards = new List<ClientRewardBase> { response.Reward };
					screen.ShowTutorialBackToInventoryScreen = NextPurchaseShowBackToInventoryTutorial;
					// The tutorial flag is one-shot: consumed by the first success screen that
					// reads it.
					NextPurchaseShowBackToInventoryTutorial = false;
				}));
		}

		private void OnNetworkError(string error, string errorDetails)
		{
			_purchaseInProgress = false;
			// The popup appears only while this panel is in focus; the error is logged either way.
			if (InFocus)
			{
				ScreenStack.Instance.PopupNoCloseButton("Network error, please check you connection condition.", "OK");
			}
			Debug.LogError(error + ' ' + errorDetails);
		}

		private void Log(string message)
		{
			Debug.Log(message);
		}

		private void OnButtonWatchAdsClicked()
		{
			ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<WatchAdsConfirmScreen>("Screens/WatchAdsConfirmScreen/Screen", null, ScreenFade.FadeinTypes.ClassicPopup, true));
		}

		public override void GettingFocus()
		{
		}

		public override void LostFocus()
		{
		}

		private void ShowDiamondPacks(bool isOn)
		{
			// Toggles also fire with false when deselected; only the newly selected tab rebuilds
			// the list.
			if (!isOn) return;

			// The not-available panel is shown when the store returned no products; the other two
			// tabs hide it.
			if (_products.Length == 0)
			{
				DiamondNotAvailablePanel.SetActive(true);
			}

			ProductsParent.DestroyAllChildren();
			GridLayoutGroup glg = ProductsParent.GetComponent<GridLayoutGroup>();
			glg.constraintCount = 3;
			glg.cellSize = new Vector2(_columnWidth, glg.cellSize.y);
			// Only store products whose id contains "diamond" get a panel.
			foreach (var product in _products.Where(p => p.definition.id.Contains("diamond")))
			{
				var go = ResourceManager.InstantiateRectTransformPrefab("Menu",
					"Screens/MainScreen/Controls/Shop/DiamondPackPanel", ProductsParent, Vector2.zero);
				var panel = go.GetComponent<MarketPlaceDiamondPackPanel>();
				panel.Setup(new ProductDiamondPack(product));
				panel.BuyClicked += p =>
				{
					// The panel hands back the product model it was set up with; the cast recovers
					// the store Product for the purchase.
					var productDiamondPack = p as ProductDiamondPack;
					var action = BuyRealMoneyProduct(productDiamondPack.Product);
					LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", action);
				};
			}
		}

		private void ShowResources(bool isOn)
		{
			if (!isOn) return;

			DiamondNotAvailablePanel.SetActive(false);
			ProductsParent.DestroyAllChildren();
			GridLayoutGroup glg = ProductsParent.GetComponent<GridLayoutGroup>();
			glg.constraintCount = 3;
			glg.cellSize = new Vector2(_columnWidth, glg.cellSize.y);

			var go = ResourceManager.InstantiateRectTransformPrefab("Menu",
				"Screens/MainScreen/Controls/Shop/StaminaRefillPanel", ProductsParent, Vector2.zero);
			var panel = go.GetComponent<MarketPlaceStaminaRefill>();
			panel.Setup(new ProductStaminaRefill());
			// The stamina refill is paid in diamonds, so it goes through the same affordability
			// check and exchange request as the packs below.
			panel.BuyClicked += p =>
			{
				var validateSetp = ValidateExchangeDiamondRequest(p as IDiamondExchangeProduct);
				if (validateSetp)
				{
					var action = ExchangeDiamondForProduct((p as IDiamondExchangeProduct).ProductType);
					LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", action);
				}
			};

			// Gold packs are every enum value whose name contains "GoldPack", so a new member with
			// that substring gets a panel with no other change here.
			foreach (ExchangeProductType productType in Enum.GetValues(typeof(ExchangeProductType)).Cast<ExchangeProductType>())
			{
				if (!productType.ToString().Contains("GoldPack")) continue;
				var goldPack = ResourceManager.InstantiateRectTransformPrefab("Menu",
					"Screens/MainScreen/Controls/Shop/GoldPackPanel", ProductsParent, Vector2.zero);
				var goldPackPanel = goldPack.GetComponent<MarketPlaceGoldPackPanel>();
				goldPackPanel.Setup(new ProductGoldPack(productType));
				goldPackPanel.BuyClicked += p =>
				{
					var validateSetp = ValidateExchangeDiamondRequest(p as IDiamondExchangeProduct);
					if (validateSetp)
					{
						var action = ExchangeDiamondForProduct((p as IDiamondExchangeProduct).ProductType);
						LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", action);
					}
				};
			}

			// Element shard packs are chosen the same way, by the "ElementShard" substring in the
			// enum name.
			foreach (ExchangeProductType productType in Enum.GetValues(typeof(ExchangeProductType)).Cast<ExchangeProductType>())
			{
				if (!productType.ToString().Contains("ElementShard")) continue;
				var elementShardPack = ResourceManager.InstantiateRectTransformPrefab("Menu",
					"Screens/MainScreen/Controls/Shop/ElementShardPackPanel", ProductsParent, Vector2.zero);
				var elementShardPackPanel = elementShardPack.GetComponent<MarketPlaceElementShardPackPanel>();
				elementShardPackPanel.Setup(new ProductElementShardPack(productType));
				elementShardPackPanel.BuyClicked += p =>
				{
					var validateSetp = ValidateExchangeDiamondRequest(p as IDiamondExchangeProduct);
					if (validateSetp)
					{
						var action = ExchangeDiamondForProduct((p as IDiamondExchangeProduct).ProductType);
						LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", action);
					}
				};
			}
		}

		public void ShowHeroPacks(bool isOn)
		{
			if (!isOn) return;

			DiamondNotAvailablePanel.SetActive(false);
			ProductsParent.DestroyAllChildren();
			GridLayoutGroup glg = ProductsParent.GetComponent<GridLayoutGroup>();
			glg.constraintCount = 1;
			// One column three base widths wide, so each card pack spans the row.
			glg.cellSize = new Vector2(3 * _columnWidth, glg.cellSize.y);

			// The starter robot pack is offered only if no inventory hero has this occupation name
			// and the store has a product whose id contains the lowercased enum name.
			if (ClientUserDataManager.Instance.UserData.InventoryHeroes.All(ih => ih.OccupationName != "Player Hero HW2GO Robot"))
			{
				var starterRobotProduct =
					_products.FirstOrDefault(p => p.definition.id.Contains(RealMoneyProductType.StarterRobotCardPack.ToString().ToLower()));
				if (starterRobotProduct != null)
				{
					var go = ResourceManager.InstantiateRectTransformPrefab("Menu",
						"Screens/MainScreen/Controls/Shop/StarterRobotCardPackPanel", ProductsParent, Vector2.zero);
					var panel = go.GetComponent<StarterRobotCardPackPanel>();
					panel.Setup(new ProductStarterRobotCardPack(starterRobotProduct));
					panel.BuyClicked += p =>
					{
						var productStarterRobotCardPack = p as ProductStarterRobotCardPack;
						var action = BuyRealMoneyProduct(productStarterRobotCardPack.Product);
						LoadingCircle.Create("Menu",
							"Common/Controls/LoadingCircle", action);
					};
				}
			}

			
			foreach (ExchangeProductType productType in Enum.GetValues(typeof(ExchangeProductType)).Cast<ExchangeProductType>())
			{
				if (!productType.ToString().Contains("CardPack")) continue;
				var heroCardPack = ResourceManager.InstantiateRectTransformPrefab("Menu",
					"Screens/MainScreen/Controls/Shop/HeroCardPack", ProductsParent, Vector2.zero);
				var heroCardPackPanel = heroCardPack.GetComponent<MarketPlaceHeroCardPackPanel>();
				bool allowPurchase = false;
				// Eligibility follows campaign progress: Small needs Area1 and level at most 3,
				// Medium at most 6, the rest only Area1; e.g. Area1 level 5 allows Medium but not
				// Small. Any other name containing "CardPack" throws.
				switch (productType)
				{
				case ExchangeProductType.CardPackSmall:
					allowPurchase = ClientUserDataManager.Instance.UserData.Campaign.Race == CampaignRace.Area1 &&
						ClientUserDataManager.Instance.UserData.Campaign.LevelOrder <= 3;
					break;
				case ExchangeProductType.CardPackMedium:
					allowPurchase = ClientUserDataManager.Instance.UserData.Campaign.Race == CampaignRace.Area1 &&
						ClientUserDataManager.Instance.UserData.Campaign.LevelOrder <= 6;
					break;
				case ExchangeProductType.CardPackLarge:
				case ExchangeProductType.CardPackSuper:
				case ExchangeProductType.CardPackUltra:
					allowPurchase = ClientUserDataManager.Instance.UserData.Campaign.Race == CampaignRace.Area1;
					break;
				default:
					throw new ArgumentOutOfRangeException();
				}
				heroCardPackPanel.Setup(new ProductHeroCardPack(productType, allowPurchase));
				heroCardPackPanel.BuyClicked += p =>
				{
					var validateSetp = ValidateExchangeDiamondRequest(p as IDiamondExchangeProduct);
					if (validateSetp)
					{
						var action = ExchangeDiamondForProduct((p as IDiamondExchangeProduct).ProductType);
						LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", action);
					}
				};
			}
		}

		private void Update()
		{
			_timeInterval += Time.deltaTime;
			// Resetting to zero drops the overshoot, so refreshes come roughly every second, never
			// faster.
			if (_timeInterval >= 1)
			{
				_timeInterval = 0;
				SetNextFreeGiftCountDownText(ClientUserDataManager.Instance.UserData);
			}
		}

		private void SetNextFreeGiftCountDownText(UserData userData)
		{
			// A zero countdown enables the button; otherwise the text shows hours, minutes and
			// seconds, where Hours excludes whole days, so 1 day 2 hours shows as 02.
			if (userData.FreeGiftCountDown == TimeSpan.Zero)
			{
				ButtonWatchAds.interactable = true;
				ButtonWatchAdsText.text = "Watch Ads to get free items";
			}
			else
			{
				ButtonWatchAds.interactable = false;
				ButtonWatchAdsText.text =
					string.Format("Free items available in {0:D2}:{1:D2}:{2:D2}",
						userData.FreeGiftCountDown.Hours,
						userData.FreeGiftCountDown.Minutes,
						userData.FreeGiftCountDown.Seconds);
			}
		}
	}
}
