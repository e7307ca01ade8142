/*
 * Drives a hero's details popup and the shop through taps on named scene paths, then checks each
 * result in three places: the client's user data, the server store's record and the labels on
 * screen. Every test starts a server, uses Start to shape a stored user before the client restarts
 * on it, and then navigates with Tap and TapWhenThere. Most waits poll PlayerHost.RunUntil with a
 * limit. Top is used to tell which screen is in front. Each test ends by asserting that the engine
 * logged no exceptions.
 */
using System;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.UI.Screens;
using Common.Assets.Scripts.Common;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;
using SellaRo.Assets.Scripts.Common;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A hero's details and its upgrades, and the shop, through the screens' buttons.
	/// </summary>
	[Collection("Engine")]
	public class HeroCardAndShopTests
	{
		/// <summary>
		/// Fails the test with the path in the message when PlayerHost.Tap returns false, so a
		/// missing object is reported where it was looked for.
		/// </summary>
		static void Tap(string path)
		{
			Assert.True(PlayerHost.Tap(path), "nothing to tap at " + path);
		}

		/// <summary>
		/// Polls until the path exists and, when given, ready also holds, with a limit of 3000
		/// passed to RunUntil. It then taps, so the tap does not run ahead of an animation or a
		/// server reply.
		/// </summary>
		static void TapWhenThere(string path, Func<bool> ready = null)
		{
			Assert.True(PlayerHost.RunUntil(() => PlayerHost.FindObject(path) != null && (ready == null || ready()), 3000), path + " never came");
			Tap(path);
		}

		/// <summary>
		/// The text of the message popup on top, once it shows.
		/// </summary>
		static string PopupText()
		{
			// Empty text counts as not shown yet, because the popup can be on the stack before its
			// message is filled in.
			Assert.True(PlayerHost.RunUntil(() => Top is Popup && ((Popup)Top).ContentTextBox.text != string.Empty, 300));
			return ((Popup)Top).ContentTextBox.text;
		}

		/// <summary>
		/// Presses OK on the message popup on top (its button has the name of the details popup's own).
		/// </summary>
		static void ClosePopup()
		{
			((Popup)Top).ButtonClose.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
		}

		/// <summary>
		/// Gets the screen stack's entry for the base ScreenLogic type; the tests compare it with
		/// specific screens to learn which one is in front.
		/// </summary>
		static ScreenLogic Top
		{
			get { return ScreenStack.Instance.GetScreen<ScreenLogic>(); }
		}

		/// <summary>
		/// Starts the game for a user the server already has (changed by prepare, with its first hero
		/// made as prepareHero says), on the main screen with no daily bonus; device sets the test's
		/// store and ads once the engine is new.
		/// </summary>
		static UserData Start(GameServer.UserStore store, Action<UserData> prepare, Action<UserHeroData> prepareHero = null, Action device = null)
		{
			// The user is made on the server side and given today's login before the client ever
			// starts, so the client finds it already there.
			UserData user = store.CreateUser(null);
			store.LastLoginDays[user.UserId] = store.Today();
			// prepare runs before prepareHero, so heroes that prepare adds are in the inventory,
			// but only the first inventory hero goes to prepareHero.
			prepare(user);
			if (prepareHero != null)
			{
				UserHeroData hero = new UserHeroData(user.InventoryHeroes[0]);
				prepareHero(hero);
				user.UpdateHero(hero);
			}
			// Restarting comes last so the client loads the user with every change above already
			// applied.
			GameStart.Restart(user.UserId, device);
			return user;
		}

		/// <summary>
		/// Heroes → the hero in that slot of the first set (by default the user's first hero) → Info.
		/// </summary>
		static HeroDetailsPopup OpenHero(string slot = "Front0")
		{
			Tap("NavigationBar/Heroes");
			// As a user does, waits for the panels to scroll to the heroes.
			PlayerHost.RunFrames(60);
			// Front0 is the first front slot of set 1; other slots are reached by passing their
			// name, as the selling test does with Front1.
			Tap("Set1/" + slot + "/HeroCardUINew(Clone)");
			// The card shows its buttons in the scroll content, over the other cards.
			TapWhenThere("m_Content/Buttons/ButtonInfo");
			// Tapping Info only starts the popup, so this waits for it to be on the stack before
			// returning it.
			Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<HeroDetailsPopup>() != null, 300));
			return ScreenStack.Instance.GetScreen<HeroDetailsPopup>();
		}

		static UserHeroData ClientHero(long heroId)
		{
			// Single throws if no hero, or more than one, has this id, so a lost or duplicated
			// hero fails here.
			return ClientUserDataManager.Instance.UserData.InventoryHeroes.Single(h => h.HeroId == heroId);
		}

		[Fact]
		public void LevelUpThroughThePopupsRaisesTheLevelAndTakesTheGoldOnBothSides()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				// Gold stays at the starting amount and the hero gets three experience; the next
				// test uses the same hero but takes the gold away.
				UserData stored = Start(store, u => { }, h => h.Experience = 3);
				long heroId = stored.InventoryHeroes[0].HeroId;
				HeroDetailsPopup details = OpenHero();
				Assert.Equal("Lv 1", details.LevelText.text);

				TapWhenThere("LevelUpButton");
				TapWhenThere("Buttons/ButtonLevelUp");
				// The finish screen is matched by type name, and the test waits until all of its
				// buttons are interactable so that OK reacts to the tap.
				TapWhenThere("ButtonOk", () => Top.GetType().Name == "HeroLevelUpFinishScreen" && Top.GetComponentsInChildren<Button>().All(b => b.interactable));
				Assert.True(PlayerHost.RunUntil(() => Top == details, 300));

				// The cost of leaving level 1 comes from the same HeroConstants table the game
				// uses, so the expected total follows the table if it changes.
				int gold = GlobalCommon.UserStartupGold - HeroConstants.GetHeroLevelUpRequiredGold(1);
				Assert.Equal("Lv 2", details.LevelText.text);
				Assert.Equal(2, ClientHero(heroId).HeroLevel);
				Assert.Equal(2, stored.InventoryHeroes[0].HeroLevel);
				// The front-row copy on the server is checked as well as the inventory one, since
				// set 1's Front0 holds this hero.
				Assert.Equal(2, stored.Set1FrontRowHeroes[0].HeroLevel);
				Assert.Equal(gold, ClientUserDataManager.Instance.UserData.InventoryData.Gold);
				Assert.Equal(gold, stored.InventoryData.Gold);
				// The main screen under the popups must show the new total too, not only the data.
				Assert.Equal(gold.ToString(), ScreenStack.Instance.GetScreen<MainScreen>().GoldCount.text);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void LevelUpWithoutTheGoldLeadsToTheShopAndSendsNothing()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				// With 50 gold the level-up popup offers the way to the shop instead of the
				// level-up button.
				UserData stored = Start(store, u => u.InventoryData.Gold = 50, h => h.Experience = 3);
				OpenHero();
				TapWhenThere("LevelUpButton");
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<HeroLevelUpPopup>() != null, 300));
				Assert.Null(PlayerHost.FindObject("Buttons/ButtonLevelUp"));

				TapWhenThere("Buttons/ButtonGoToShop");
				PlayerHost.RunFrames(60);
				MainScreen main = ScreenStack.Instance.GetScreen<MainScreen>();
				Assert.Same(main, Top);
				// Index 2 is the shop tab, both in the navigation buttons and in GetSubPanel
				// below, and the resources tab is the one that must be open.
				Assert.True(main.NavigationButtons[2].isOn);
				Assert.True(main.GetSubPanel<OnlineShopPanel>(2).ResourcesToggle.isOn);
				Assert.NotNull(PlayerHost.FindObject("Products/GoldPackPanel(Clone)"));
				// Level and gold on the server are unchanged, which shows that no level-up request
				// reached it.
				Assert.Equal(1, stored.InventoryHeroes[0].HeroLevel);
				Assert.Equal(50, stored.InventoryData.Gold);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void TierUpTakesTheShardsAndAnAbilityUpgradeTakesTheMythril()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				// prepare sets this to the first hero's element, and the shard assertions further
				// down read it.
				GlobalCommon.GemElement element = GlobalCommon.GemElement.Gold;
				UserData stored = Start(store, u =>
				{
					element = store.Heroes.GetHeroOccupation(u.InventoryHeroes[0].OccupationName).Element;
					// 12 shards before the tier-up and 2 after it means the tier-up took 10.
					u.InventoryData.SetElementShardCount(element, 12);
				}, h =>
				{
					h.Tier = HeroTier.Common;
					// The hero is placed at the level the map gives for leaving the Common tier,
					// so the tier-up button is open.
					h.HeroLevel = HeroConstants.HeroTierUpLevelMap[HeroTier.Common];
					h.Experience = 20;
				});
				long heroId = stored.InventoryHeroes[0].HeroId;
				HeroDetailsPopup details = OpenHero();

				TapWhenThere("UpgradeTierButton");
				TapWhenThere("Buttons/ButtonTierUp");
				// As with the level-up, OK is tapped only once the finish screen's buttons are all
				// interactable.
				TapWhenThere("ButtonOk", () => Top.GetType().Name == "HeroTierUpFinishScreen" && Top.GetComponentsInChildren<Button>().All(b => b.interactable));
				Assert.True(PlayerHost.RunUntil(() => Top == details, 300));
				Assert.Equal("Tier 2", details.TierText.text);
				Assert.Equal(HeroTier.Rare, ClientHero(heroId).Tier);
				Assert.Equal(HeroTier.Rare, stored.InventoryHeroes[0].Tier);
				Assert.Equal(2, ClientUserDataManager.Instance.UserData.InventoryData.GetElementShardCount(element));
				Assert.Equal(2, stored.InventoryData.GetElementShardCount(element));

				// The first ability, at level 1, asks for level 4 and 5 Mythril.
				TapWhenThere("AbilityPanel(Clone)/EntirePanelButton");
				// The wait ends only when the details popup is in front again and its close button
				// is interactable, which the test takes as the end of the upgrade.
				TapWhenThere("Buttons/ButtonLevelUp");
				Assert.True(PlayerHost.RunUntil(() => Top == details && details.ButtonClose.interactable, 600));
				int mythril = GlobalCommon.UserStartupMythril - HeroConstants.AbilityUpgradeMythrilRequirements[0, 0];
				Assert.Equal(2, ClientHero(heroId).AbilityLevels[0]);
				Assert.Equal(2, stored.InventoryHeroes[0].AbilityLevels[0]);
				Assert.Equal(mythril, ClientUserDataManager.Instance.UserData.InventoryData.Mythril);
				Assert.Equal(mythril, stored.InventoryData.Mythril);
				Assert.EndsWith(" II", details.GetComponentsInChildren<SellaRo.Assets.Scripts.Client.UI.Common.HeroAbilityPanel>()[0].AbilityTitle.text);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void SellingAHeroPaysItsPriceOnBothSidesAndOneWithNoPriceIsRefused()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				// Selling is a development build's. The price table has no Original tier. A second hero, of the Common tier,
				// in the next slot.
				UserData stored = Start(store, u =>
				{
					// The second playable occupation is used, so this hero differs from the first
					// one.
					UserHeroData second = store.NewHero(store.PlayableOccupations.ElementAt(1), HeroTier.Common);
					u.AddHero(second);
					u.EquipHero(second, 0, true, 1);
				}, h => h.Tier = HeroTier.Original, () => PlayerHost.DebugBuild = true);
				int count = stored.InventoryHeroes.Count;
				OpenHero();
				TapWhenThere("ButtonSellHero");
				// Refusal comes as a message popup; the counts and gold after it show that nothing
				// changed on either side.
				Assert.Equal("This hero can't be sold.", PopupText());
				ClosePopup();
				Assert.Equal(count, stored.InventoryHeroes.Count);
				Assert.Equal(count, ClientUserDataManager.Instance.UserData.InventoryHeroes.Count);
				Assert.Equal(GlobalCommon.UserStartupGold, stored.InventoryData.Gold);
				Assert.True(PlayerHost.RunUntil(() => Top is HeroDetailsPopup, 300));
				// Closing the details popup brings back the main screen, so OpenHero can start
				// from the navigation bar again.
				Tap("ButtonClose");
				Assert.True(PlayerHost.RunUntil(() => Top is MainScreen, 300));

				// The second hero: level 1, one ability.
				UserHeroData hero = stored.InventoryHeroes[1];
				// Selling adds the Common price for this hero to the starting gold; nothing else
				// is spent in this test.
				int gold = GlobalCommon.UserStartupGold + HeroConstants.GetHeroCardPrice(HeroTier.Common, 1, 1);
				OpenHero("Front1");
				TapWhenThere("ButtonSellHero");
				// The sale needs no confirmation tap: the details popup simply leaves the stack.
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<HeroDetailsPopup>() == null, 300));
				Assert.Equal(gold, ClientUserDataManager.Instance.UserData.InventoryData.Gold);
				Assert.Equal(gold, stored.InventoryData.Gold);
				Assert.DoesNotContain(ClientUserDataManager.Instance.UserData.InventoryHeroes, h => h.HeroId == hero.HeroId);
				Assert.DoesNotContain(stored.InventoryHeroes, h => h.HeroId == hero.HeroId);
				// The sold hero must also be gone from set 1's front row on the server, not only
				// from the inventory.
				Assert.False(stored.Set1FrontRowHeroes.Values.Any(h => h.HeroId == hero.HeroId));
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void ADiamondExchangeChangesBothCopiesAndOneTheDiamondsDoNotReachIsRefused()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				// 15 diamonds pay for one gold pack, which leaves 5; 15 − 5 = 10 is the pack's
				// price in diamonds.
				UserData stored = Start(store, u => u.InventoryData.Diamond = 15);
				Tap("ResourceBar/Gold/ButtonGetMore");
				// The shop opens straight from the resource bar's button, so the buy button is
				// tapped without a wait.
				Tap("Products/GoldPackPanel(Clone)/ButtonBuy");
				TapWhenThere("HomeButton");
				PlayerHost.RunFrames(60);

				// One gold pack adds 2000 gold to the starting amount.
				int gold = GlobalCommon.UserStartupGold + 2000;
				MainScreen main = ScreenStack.Instance.GetScreen<MainScreen>();
				Assert.Same(main, Top);
				Assert.Equal(gold, ClientUserDataManager.Instance.UserData.InventoryData.Gold);
				Assert.Equal(gold, stored.InventoryData.Gold);
				Assert.Equal(5, ClientUserDataManager.Instance.UserData.InventoryData.Diamond);
				Assert.Equal(5, stored.InventoryData.Diamond);
				Assert.Equal(gold.ToString(), main.GoldCount.text);
				Assert.Equal("5", main.DiamondCount.text);

				// A second pack with 5 diamonds left is refused, and gold and diamonds on the
				// server stay as they were.
				Tap("Products/GoldPackPanel(Clone)/ButtonBuy");
				Assert.Equal("You don't have enough diamond.", PopupText());
				Assert.Equal(5, stored.InventoryData.Diamond);
				Assert.Equal(gold, stored.InventoryData.Gold);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void AHeroPackBringingANewHeroShowsItsCardsAndTheInventoryHoldsThoseBeyondTheFirstAlsoAfterARestart()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				// The Small pack: 20 cards of random heroes; the user owns one of the few there are, so a new one comes more than once.
				UserData stored = Start(store, u => u.InventoryData.Diamond = 5);
				Tap("NavigationBar/Shop");
				PlayerHost.RunFrames(60);
				Tap("HeroCardPack(Clone)/ButtonBuy");
				// The success screen's rewards are what the server granted; the test reads them
				// there instead of predicting a random result.
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<PurchaseSuccessScreen>() != null, 300));
				PurchaseSuccessScreen screen = ScreenStack.Instance.GetScreen<PurchaseSuccessScreen>();
				// Cast throws if any reward is not a hero card, so the pack is expected to hold
				// only hero cards.
				var cards = screen.Rewards.SelectMany(r => r.GetAtomRewards()).Cast<ClientRewardHeroCard>().ToList();
				// The new hero with the most cards is picked; First throws if the pack brought no
				// new hero, and the next assertion needs more than one card.
				ClientRewardHeroCard card = cards.Where(c => c.IsNew).OrderByDescending(c => c.Quantity).First();
				Assert.True(card.Quantity > 1);
				Assert.True(PlayerHost.RunUntil(() => PlayerHost.FindObject("HomeButton") != null, 3000));
				// The shown card entries are taken to be in the same order as the rewards, so the
				// index of the reward finds its label.
				Assert.Equal("x " + card.Quantity, screen.GetComponentsInChildren<CampaignFightEndRewardHeroCard>()[cards.IndexOf(card)].Quantity.text);
				Tap("HomeButton");

				string hero = card.HeroData.OccupationName;
				// The first card makes the hero and the rest count towards its next level; with 3
				// cards, for example, the inventory shows 2.
				AssertInventoryCardCount(hero, card.Quantity - 1);
				Assert.Equal(card.Quantity - 1, stored.GetInventoryHeroCard(hero).Experience);
				// After a restart the count is read again from what the server sends, so it must
				// have been stored there.
				GameStart.Restart(stored.UserId);
				AssertInventoryCardCount(hero, card.Quantity - 1);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void AThreeHeroTeamsNewHeroFromAPackBoughtInTheSessionFillsBack1AndTheFourTakeAreaOnesSixthLevel()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				// Three heroes, 5 diamonds for a pack, and campaign progress at level 6 so that
				// its level can be entered.
				UserData stored = Start(store, u => { GameStart.GiveTeamOfThree(store, u); u.InventoryData.Diamond = 5; u.Campaign.LevelOrder = 6; });
				Tap("NavigationBar/Heroes");
				PlayerHost.RunFrames(60);
				// With a team of three, the Back1 slot shows a lock.
				Assert.NotNull(PlayerHost.FindObject("Set1/Back1/LockIcon"));
				Tap("NavigationBar/Shop");
				PlayerHost.RunFrames(60);
				Tap("HeroCardPack(Clone)/ButtonBuy");
				TapWhenThere("HomeButton");
				// The pack brought at least one new hero, which is what opens Back1 below.
				Assert.True(stored.InventoryHeroes.Count > 3);

				Tap("NavigationBar/Heroes");
				PlayerHost.RunFrames(60);
				Assert.Null(PlayerHost.FindObject("Set1/Back1/LockIcon"));
				// A hero not yet on the team goes into Back1, so the team that fights has four
				// heroes.
				GameStart.EquipUnequippedHero("Back1");
				Tap("NavigationBar/Campaign");
				PlayerHost.RunFrames(60);
				Tap("Level6/CampaignLevelItem(Clone)/TouchArea");
				TapWhenThere("ButtonFight");
				// The server records the fight, and its rows hold the four heroes that were sent.
				Assert.True(PlayerHost.RunUntil(() => store.Fights.Count == 1, 600));
				Assert.Equal(4, store.Fights.Values.Single().BackRowHeroes.Count + store.Fights.Values.Single().FrontRowHeroes.Count);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		/// <summary>
		/// Heroes: the inventory card of the hero shows that many cards towards its next level, as the client holds.
		/// </summary>
		static void AssertInventoryCardCount(string hero, int count)
		{
			Tap("NavigationBar/Heroes");
			PlayerHost.RunFrames(60);
			// Only cards bound to a hero are searched; the first one with this occupation is the
			// one checked.
			HeroCardUINew shown = MainScreen.Instance.GetComponentsInChildren<HeroCardUINew>().First(c => c.HeroData != null && c.HeroData.OccupationName == hero);
			// The card's experience text reads count, a slash, then the amount the next level
			// needs; only the count is checked.
			Assert.StartsWith(count + "/", shown.ExpText.text);
			Assert.Equal(count, ClientUserDataManager.Instance.UserData.GetInventoryHeroCard(hero).Experience);
		}

			[Fact]
		public void ARealMoneyPurchaseFailsWhileTheStoreIsUnpaidAndGivesItsDiamondsOnceItPays()
		{
			// The product's identifier is what the store's product list must carry for the diamond
			// pack to be sold.
			string pack = PurchaseCommon.GetProductIdentifier(PurchaseCommon.RealMoneyProductType.DiamondPack1);
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				UserData stored = Start(store, u => { }, null, () =>
				{
					// The device action runs once the engine is new, so the store holds just this
					// one product; until Pays is set the purchase fails.
					UnityPurchasing.TestStore = new TestStore();
					UnityPurchasing.TestStore.Products.Add(pack, new ProductMetadata("$0.99", "100 Diamonds", "100 Diamonds", "USD", 0.99m));
				});
				Tap("ResourceBar/Diamond/ButtonGetMore");
				TapWhenThere("Products/DiamondPackPanel(Clone)/ButtonBuy");
				Assert.StartsWith("Purchase failed!", PopupText());
				ClosePopup();
				// A failed purchase leaves the server's diamonds at zero.
				Assert.Equal(0, stored.InventoryData.Diamond);

				// From here on, the store completes purchases.
				UnityPurchasing.TestStore.Pays = true;
				// The test waits until the main screen is in front again, after the failure popup,
				// before buying again.
				TapWhenThere("Products/DiamondPackPanel(Clone)/ButtonBuy", () => Top is MainScreen);
				TapWhenThere("HomeButton");
				PlayerHost.RunFrames(60);
				Assert.Equal(100, ClientUserDataManager.Instance.UserData.InventoryData.Diamond);
				Assert.Equal(100, stored.InventoryData.Diamond);
				// The 100 diamonds must show in the main screen's count, not only in the data.
				Assert.Equal("100", ScreenStack.Instance.GetScreen<MainScreen>().DiamondCount.text);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void AfterAnAdTheFreeGiftIsGivenOnBothSidesTheMainScreenStaysAndTwoHoursLaterTheCountDownHasAnHourLeft()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				UserData stored = Start(store, u => { });
				Tap("NavigationBar/Shop");
				PlayerHost.RunFrames(60);
				// The store's clock is frozen at this moment, so the countdown set by the gift has
				// a known start.
				DateTime now = store.Now();
				store.Now = () => now;
				Tap("Shop/ButtonWatchAds");
				// The confirmation screen's own watch button is tapped only once that screen is on
				// the stack.
				TapWhenThere("Screen(Clone)/ButtonWatchAds", () => ScreenStack.Instance.GetScreen<WatchAdsConfirmScreen>() != null);
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<PurchaseSuccessScreen>() != null, 300));
				Assert.Equal("Free Gifts", ScreenStack.Instance.GetScreen<PurchaseSuccessScreen>().Title.text);
				TapWhenThere("HomeButton");
				PlayerHost.RunFrames(60);

				Assert.Same(ScreenStack.Instance.GetScreen<MainScreen>(), Top);
				// The gift here is 2 mythril added to the starting amount, and no hero is added,
				// as the hero count check shows.
				int mythril = GlobalCommon.UserStartupMythril + 2;
				Assert.Equal(mythril, ClientUserDataManager.Instance.UserData.InventoryData.Mythril);
				Assert.Equal(mythril, stored.InventoryData.Mythril);
				Assert.Equal(stored.InventoryHeroes.Count, ClientUserDataManager.Instance.UserData.InventoryHeroes.Count);
				Assert.True(ClientUserDataManager.Instance.UserData.FreeGiftCountDown > TimeSpan.FromHours(2));
				// While the countdown runs, the shop's watch button is disabled.
				Assert.False(PlayerHost.FindObject("Shop/ButtonWatchAds").GetComponent<Button>().interactable);

				// Two hours later on the store's clock, the next start counts down what is left.
				store.Now = () => now.AddHours(2);
				GameStart.Restart(stored.UserId);
				Tap("NavigationBar/Shop");
				PlayerHost.RunFrames(60);
				// Combined with the start above two hours, what is left after two more hours lies
				// between 55 minutes and an hour, and the label's minutes read 00:5x.
				Assert.InRange(ClientUserDataManager.Instance.UserData.FreeGiftCountDown, TimeSpan.FromMinutes(55), TimeSpan.FromHours(1));
				Assert.StartsWith("Free items available in 00:5", MainScreen.Instance.GetSubPanel<OnlineShopPanel>(2).ButtonWatchAdsText.text);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}
	}
}
