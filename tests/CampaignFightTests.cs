using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The campaign fight through the player's scenes and input: a level's Fight, the gem board's drags,
	/// the battle's end and the way back to the main screen.
	/// </summary>
	[Collection("Engine")]
	public class CampaignFightTests
	{
		[Fact]
		public void FightFromALevelReachesTheGameplaySceneWithAFullBoardAndTheFormationBuff()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				var user = StartAtMainScreen(store);
				int stamina = user.CurrentStamina;

				Fight(1);
				var board = GameStart.WaitForMyMove();

				Assert.NotNull(board);
				for (int x = 0; x < board.Columns; x++)
				{
					for (int y = 0; y < board.Rows; y++)
					{
						Assert.NotNull(board[x, y]);
					}
				}
				Assert.Equal(stamina - 1, user.CurrentStamina);
				Assert.Equal(stamina - 1, ClientUserDataManager.Instance.UserData.CurrentStamina);
				Assert.Equal(GamePlayContext.CurrentFightId, store.Fights.Keys.Single());
				// The first turn gives every hero of the user the buff of the formation it stands in.
				var formation = ClientUserDataManager.Instance.UserData.UsedBattleFormationType;
				Assert.NotEqual(BattleFormationBuff.BattleFormationType.NoFormation, formation);
				Assert.All(GamePlayContext.Instance.MyUnits, u => Assert.IsType(BattleFormationBuff.FindBattleFormationBuffType(formation),
					u.GetAllBuffs().OfType<BattleFormationBuff>().Single()));
				// The wave's banner, shown as the first turn started, is gone a moment later.
				PlayerHost.RunFrames(45);
				Assert.Null(GameObject.Find("WaveNotification(Clone)"));
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void ADragThatMakesNoLineSwapsBackAndOneThatMakesALineBurstsItAndTheBoardRefills()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				StartAtMainScreen(store);
				Fight(1);
				var board = GameStart.WaitForMyMove();

				var good = GemBoardAnalyzer.FindAllPossibleSwaps(board, GlobalCommon.GemElement.Gold).Select(s => Key(s.Swap.First, s.Swap.Second)).ToList();
				var bad = Neighbours(board).First(p => !good.Contains(Key(p.Key, p.Value)));
				Gem first = board[bad.Key.X, bad.Key.Y], second = board[bad.Value.X, bad.Value.Y];
				GameStart.DragGem(board, bad.Key, bad.Value);
				Assert.True(PlayerHost.RunUntil(() => board.GetComponent<GemBoardDragHandler>().AllowNewDrag, 300));
				Assert.Same(first, board[bad.Key.X, bad.Key.Y]);
				Assert.Same(second, board[bad.Value.X, bad.Value.Y]);

				var before = board.Gems.ToDictionary(g => g, g => g.LogicLocation);
				var burst = new List<Gem>();
				GamePlayContext.Instance.BurstingGem += g => burst.Add(g);
				var swap = GemBoardAnalyzer.FindAllPossibleSwaps(board, GlobalCommon.GemElement.Gold).First().Swap;
				GameStart.DragGem(board, swap.First, swap.Second);
				Assert.True(PlayerHost.RunUntil(() => burst.Count > 0, 300));
				var line = burst.ToList();
				GameStart.WaitForMyMove();

				// The line's gems burst; the gems above them in their columns fell, and the board is full again.
				Assert.True(line.Count >= 3);
				Assert.Single(line.Select(g => g.Element).Distinct());
				foreach (var fallen in before.Keys.Where(g => !burst.Contains(g) && g.LogicLocation.X != swap.First.X && g.LogicLocation.X != swap.Second.X
					&& line.Any(b => before[b].X == before[g].X && before[b].Y < before[g].Y)))
				{
					Assert.True(fallen.LogicLocation.Y < before[fallen].Y);
				}
				Assert.Equal(board.Columns * board.Rows, Enumerable.Range(0, board.Columns).Sum(x => Enumerable.Range(0, board.Rows).Count(y => board[x, y] != null)));
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void OdinsChargedSpecialAbilityTappedThenItsTargetTappedStrikesIt()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				// Area2's first level: monsters strong enough to live through the strike, which then gives its buff
				// (a strike with no buff gives none).
				var user = StartAtMainScreen(store);
				ReloginAt(user, GlobalCommon.CampaignRace.Area2, 1);
				// The fight's draws (turn order, gems, hits) as in every run.
				global::Common.Assets.Scripts.Common.Random.InitializeOfflineSeed(3);
				Fight(1);
				Assert.NotNull(GameStart.MoveUntil(() => GamePlayContext.Instance.TurnManager.CurrentTurn.Unit.Type == HeroType.Warrior));

				// Odin's special ability (the tier Area1-2 raised it to opens the slot), charged as bursts charge it.
				var unit = GamePlayContext.Instance.TurnManager.CurrentTurn.Unit;
				var ability = unit.Abilities.OfType<Assets.Scripts.Client.GamePlay.Abilities.BattleAbility>().First(a => a != unit.NormalAbility);
				ability.EnergyCharge(ability.RequiredEnergy);
				var icon = unit.GetComponent<Scripts.Client.GamePlay.Battle.HeroCard>().BattleAbilityIcons.Single(i => i.Ability == ability);
				Assert.True(PlayerHost.Tap(CardPath(unit) + "/Canvas/" + icon.transform.parent.name + "/BattleAbilityIcon(Clone)/AbilityButton"));
				// With a choice of targets, they are picked once the black overlay has come over the battle.
				var target = GamePlayContext.Instance.TurnManager.GetUnits().Where(ability.IsTargetOptional).OrderBy(u => u.CurrentHealth).Last();
				int health = target.CurrentHealth;
				Assert.True(PlayerHost.RunUntil(() => GamePlayContext.Instance.InGameBlackOverlayParent.GetComponent<CanvasGroup>().alpha >= 1
					|| ability.CurrentEnergy == 0, 300));
				if (ability.CurrentEnergy != 0)
				{
					Assert.True(PlayerHost.Tap(CardPath(target) + "/Canvas/CardBase"));
				}

				Assert.True(PlayerHost.RunUntil(() => ability.CurrentEnergy == 0 && target.CurrentHealth < health, 600));
				Assert.True(target.Alive);
				GameStart.WaitForMyMove();
				Assert.Null(GameObject.Find("AbilityNotification(Clone)"));
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void ABoardOnWhichNoSwapMakesALineIsShuffledBeforeTheUsersMove()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				StartAtMainScreen(store);
				Fight(1);
				GameStart.TouchThroughDialogue();
				// Once the board is full, before the first turn gets to a move, its gems are laid out so that no swap makes a line.
				Assert.True(PlayerHost.RunUntil(() => GamePlayContext.Instance != null && GamePlayContext.Instance.GemBoard.Gems.Count == 36, 3000));
				var board = GamePlayContext.Instance.GemBoard;
				LayOutWithNoLine(board);
				Assert.Empty(GemBoardAnalyzer.FindAllPossibleSwaps(board, GlobalCommon.GemElement.Gold));
				var before = board.Gems.ToDictionary(g => g, g => g.LogicLocation);

				Assert.Same(board, GameStart.WaitForMyMove());
				Assert.Contains(board.Gems, g => before[g].X != g.LogicLocation.X || before[g].Y != g.LogicLocation.Y);
				Assert.Null(GemBoardAnalyzer.Analyze(board));
				// The hint's count-down runs out on a board that has a swap to show.
				PlayerHost.RunFrames(300);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void ASwapThatMakesTwoLinesShowsTheComboMessageForTheSecond()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				StartAtMainScreen(store);
				Fight(1);
				var board = GameStart.WaitForMyMove();
				// The gems laid out so that the swap of (2,2) and (3,2) makes two lines: Gold in column 2 and Wood in column 3.
				LayOutWithNoLine(board);
				board[2, 2].Element = board[3, 3].Element = board[3, 4].Element = GlobalCommon.GemElement.Wood;
				board[3, 2].Element = board[2, 3].Element = board[2, 4].Element = GlobalCommon.GemElement.Gold;

				GameStart.DragGem(board, new GemLocation(2, 2), new GemLocation(3, 2));
				Assert.True(PlayerHost.RunUntil(() => GameObject.Find("ComboMessage(Clone)") != null, 300));
				Assert.Equal("Combo X 1", GameObject.Find("ComboMessage(Clone)").GetComponentInChildren<TMPro.TMP_Text>().text);
				// The messages go a moment after they show.
				Assert.NotNull(GameStart.WaitForMyMove());
				PlayerHost.RunFrames(45);
				Assert.Null(GameObject.Find("ComboMessage(Clone)"));
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		static string CardPath(Scripts.Client.GamePlay.Battle.BattleUnit unit)
		{
			return unit.Position.transform.parent.name + "/" + unit.Position.name + "/" + unit.name;
		}

		[Fact]
		public void AWeakLevelWonWithDragsMovesTheCampaignOnAndHomeShowsTheNextLevelWithTheRewards()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				// A team of three (a new user starts with one hero) wins the first level for sure.
				var user = StartAtMainScreen(store);
				int gold = user.InventoryData.Gold;
				int clientGold = ClientUserDataManager.Instance.UserData.InventoryData.Gold;

				Fight(1);
				Assert.Null(GameStart.MoveUntil(() => false));
				Assert.NotNull(ScreenStack.Instance.GetScreen<VictoryPopup>());
				// Home shows once the stars and the rewards have been shown.
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<CampaignFightEndScreen>() != null, 600));
				PlayerHost.Step();
				Assert.True(PlayerHost.RunUntil(() => PlayerHost.FindObject("HomeButton") != null, 1500));

				Assert.Equal(GlobalCommon.CampaignRace.Area1, user.Campaign.Race);
				Assert.Equal(2, user.Campaign.LevelOrder);
				Assert.True(user.InventoryData.Gold >= gold + 120);
				Assert.Empty(store.Fights);
				Assert.Equal(user.InventoryData.Gold - gold, ClientUserDataManager.Instance.UserData.InventoryData.Gold - clientGold);

				Assert.True(PlayerHost.Tap("HomeButton"));
				Assert.True(PlayerHost.RunUntil(() => MainScreen.Instance != null && PlayerHost.FindObject("Level2/CampaignLevelItem(Clone)/CurrentLevelMark") != null, 1500));
				Assert.Equal(ClientUserDataManager.Instance.UserData.InventoryData.Gold.ToString(), MainScreen.Instance.GoldCount.text);
				Assert.NotNull(PlayerHost.FindObject("Level1/CampaignLevelItem(Clone)/FinishedLevel"));
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void RetreatFromTheHudEndsTheFightAndReturnsToTheMainScreenAtTheSameLevel()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				var user = StartAtMainScreen(store);
				Fight(1);
				GameStart.WaitForMyMove();

				Assert.True(PlayerHost.Tap("ButtonExit"));
				Assert.True(PlayerHost.RunUntil(() => PlayerHost.FindObject("ButtonRetreat") != null, 300));
				Assert.True(PlayerHost.Tap("ButtonRetreat"));
				Assert.True(PlayerHost.RunUntil(() => MainScreen.Instance != null && GamePlayContext.Instance == null
					&& PlayerHost.FindObject("Level1/CampaignLevelItem(Clone)/CurrentLevelMark") != null, 1500));
				Assert.Equal(1, user.Campaign.LevelOrder);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void AFormationChangedInTheHeroesTabIsTheOneTheNextStartShowsWithNoFightBetween()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				// A new user's Odin in Front0 and two more heroes he owns: they are placed in Front1 and Back0, then Odin and the last one swap places.
				StartAtMainScreen();
				var user = store.Find(ClientUserDataManager.Instance.UserData.UserId);
				long first = user.Set1FrontRowHeroes[0].HeroId;
				store.PlayableOccupations.Skip(1).Take(2).ToList().ForEach(o => user.AddHero(store.NewHero(o, HeroTier.Common)));
				ReloginAt(user, user.Campaign.Race, user.Campaign.LevelOrder);
				Assert.True(PlayerHost.Tap("NavigationBar/Heroes"));
				PlayerHost.RunFrames(60);
				GameStart.EquipUnequippedHero("Front1");
				GameStart.EquipUnequippedHero("Back0");
				long second = ClientUserDataManager.Instance.UserData.Set1FrontRowHeroes[1].HeroId;
				long third = ClientUserDataManager.Instance.UserData.Set1BackRowHeroes[0].HeroId;
				Assert.True(PlayerHost.Tap("Set1/Front0/HeroCardUINew(Clone)"));
				Assert.True(PlayerHost.RunUntil(() => PlayerHost.Tap("m_Content/Buttons/ButtonChangePosition"), 300));
				PlayerHost.RunFrames(30);
				Assert.True(PlayerHost.Tap("Set1/Back0/HeroCardUINew(Clone)"));
				PlayerHost.RunFrames(30);

				GameStart.Restart(user.UserId);
				Assert.True(PlayerHost.Tap("NavigationBar/Heroes"));
				PlayerHost.RunFrames(60);
				var shown = new[] { "Front0", "Front1", "Back0" }.Select(slot => PlayerHost.FindObject("Set1/" + slot + "/HeroCardUINew(Clone)").GetComponent<HeroCardUINew>().HeroData.HeroId);
				Assert.Equal(new[] { third, second, first }, shown);
				Assert.Empty(store.Fights);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void AtZeroStaminaFightOffersTheShopAndSendsNothing()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				var user = StartAtMainScreen(store);
				user.CurrentStamina = 0;
				ClientUserDataManager.Instance.UserData.CurrentStamina = 0;

				Fight(1);
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<Popup>() != null, 300));
				PlayerHost.RunFrames(60);
				Assert.Contains("stamina", ScreenStack.Instance.GetScreen<Popup>().ContentTextBox.text);
				Assert.Empty(store.Fights);
				Assert.Equal(0, user.CurrentStamina);
				Assert.Null(GamePlayContext.Instance);
			}
		}

		[Fact]
		public void AUserFarOnSeesItsAreasMapAndLosesItsStrongLevelThenOkReturnsToTheMainScreen()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				var user = StartAtMainScreen(store);
				ReloginAt(user, GlobalCommon.CampaignRace.Area4, 5);
				ReloginAt(user, GlobalCommon.CampaignRace.Area3, 20);
				Assert.NotNull(PlayerHost.FindObject("ButtonSwitchArea"));

				Fight(20);
				Assert.Null(GameStart.MoveUntil(() => false));
				// The OK and shop buttons show a moment after the popup.
				Assert.NotNull(ScreenStack.Instance.GetScreen<DefeatPopup>());
				PlayerHost.Step();
				Assert.True(PlayerHost.RunUntil(() => PlayerHost.FindObject("ButtonOk") != null, 300));
				Assert.True(PlayerHost.Tap("ButtonOk"));
				Assert.True(PlayerHost.RunUntil(() => MainScreen.Instance != null && GamePlayContext.Instance == null
					&& PlayerHost.FindObject("CampaignArea3(Clone)/Level20/CampaignLevelItem(Clone)/CurrentLevelMark") != null, 1500));
				Assert.Equal(20, user.Campaign.LevelOrder);
				Assert.True(store.LastGameStats.ContainsKey(user.UserId));
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void TheAreaSwitchShowsAnAreaReachedAndLocksTheOnesAfterIt()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				var user = StartAtMainScreen(store);
				ReloginAt(user, GlobalCommon.CampaignRace.Area2, 3);

				Assert.True(PlayerHost.Tap("ButtonSwitchArea"));
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<SwitchCampaignAreaScreen>() != null, 300));
				PlayerHost.RunFrames(10);
				var enter = ScreenStack.Instance.GetScreen<SwitchCampaignAreaScreen>().ButtonEnter;
				Vector3 middle = PlayerHost.ScreenPoint(PlayerHost.FindObject("AreaScrollView"));
				// A swipe to the left shows Area3, which the user has not reached.
				Assert.True(PlayerHost.Drag("AreaScrollView", (middle.x - 300) + "," + middle.y));
				PlayerHost.RunFrames(30);
				Assert.False(enter.interactable);
				Assert.True(PlayerHost.Drag("AreaScrollView", (middle.x + 300) + "," + middle.y));
				PlayerHost.RunFrames(30);
				Assert.True(PlayerHost.Drag("AreaScrollView", (middle.x + 300) + "," + middle.y));
				PlayerHost.RunFrames(30);
				Assert.True(enter.interactable);

				Assert.True(PlayerHost.Tap("ButtonEnter"));
				Assert.True(PlayerHost.RunUntil(() => PlayerHost.FindObject("CampaignArea1(Clone)/Level11/CampaignLevelItem(Clone)/FinishedLevel") != null, 600));
				Assert.Null(PlayerHost.FindObject("CampaignArea2(Clone)"));
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void ANewUsersLoneOdinWinsTheFirstFightWithLinesAndIsabelIsItsNewHero()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				StartAtMainScreen();
				var user = store.Find(ClientUserDataManager.Instance.UserData.UserId);
				Assert.Equal(HeroTier.Original, user.InventoryHeroes.Single(h => h.OccupationName == "Player Hero Odin").Tier);
				// The fight's draws (turn order, gems, hits) as in every run.
				global::Common.Assets.Scripts.Common.Random.InitializeOfflineSeed(1);
				Fight(1);
				Assert.Null(GameStart.MoveUntil(() => false));
				Assert.NotNull(ScreenStack.Instance.GetScreen<VictoryPopup>());
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<CampaignFightEndScreen>() != null, 600));
				PlayerHost.Step();

				var heroes = new[] { "Player Hero Odin", "Player Hero Isabel" };
				Assert.Equal(heroes, user.InventoryHeroes.Select(h => h.OccupationName));
				Assert.Equal(heroes, ClientUserDataManager.Instance.UserData.InventoryHeroes.Select(h => h.OccupationName));
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void AreaOnesSecondWinRaisesOdinToCommonWithHisAbilityAndTheThirdPutsYiInTheBackRowForTheNextStartToo()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				// The new user's Odin, strong enough to win these levels however the board falls.
				StartAtMainScreen();
				var user = store.Find(ClientUserDataManager.Instance.UserData.UserId);
				var odin = user.InventoryHeroes.Single();
				odin.HeroLevel = 30;
				user.UpdateHero(odin);
				ReloginAt(user, GlobalCommon.CampaignRace.Area1, 2);
				// The device has been through the level-up tutorial that follows this win (not this test's job).
				PlayerPrefs.SetInt("TutorialViewed." + SellaRo.Assets.Scripts.Client.Common.TutorialManager.TutorialType.TutorialHeroLevelUp_GoToInventory, 1);
				Fight(2);
				WinAndGoHome();
				Assert.Equal(HeroTier.Common, odin.Tier);
				Assert.Equal(HeroTier.Common, user.Set1FrontRowHeroes[0].Tier);
				Assert.Equal(HeroTier.Common, ClientUserDataManager.Instance.UserData.InventoryHeroes.Single(h => h.HeroId == odin.HeroId).Tier);

				// In the next fight the slot the tier opened holds his special ability, on his card to be tapped.
				Assert.True(PlayerHost.RunUntil(() => SellaRo.Assets.Scripts.Client.Common.DialogueManager.Instance.GetComponent<CanvasGroup>().blocksRaycasts, 600));
				GameStart.TouchThroughDialogue();
				Fight(3);
				GameStart.WaitForMyMove();
				var unit = GamePlayContext.Instance.MyUnits.Single();
				var ability = unit.Abilities.OfType<Assets.Scripts.Client.GamePlay.Abilities.BattleAbility>().Single(a => a != unit.NormalAbility);
				Assert.Contains(unit.GetComponent<Scripts.Client.GamePlay.Battle.HeroCard>().BattleAbilityIcons, i => i.Ability == ability);
				WinAndGoHome();
				Assert.Equal("Player Hero Yi", user.Set1BackRowHeroes[0].OccupationName);
				Assert.Equal("Player Hero Yi", ClientUserDataManager.Instance.UserData.Set1BackRowHeroes[0].OccupationName);

				ReloginAt(user, GlobalCommon.CampaignRace.Area1, 4);
				Assert.Equal("Player Hero Yi", ClientUserDataManager.Instance.UserData.Set1BackRowHeroes[0].OccupationName);
				Assert.Empty(PlayerHost.Exceptions);
			}

			void WinAndGoHome()
			{
				Assert.Null(GameStart.MoveUntil(() => false));
				Assert.NotNull(ScreenStack.Instance.GetScreen<VictoryPopup>());
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<CampaignFightEndScreen>() != null, 600));
				PlayerHost.Step();
				Assert.True(PlayerHost.RunUntil(() => PlayerHost.FindObject("HomeButton") != null, 1500));
				Assert.True(PlayerHost.Tap("HomeButton"));
				Assert.True(PlayerHost.RunUntil(() => MainScreen.Instance != null && GamePlayContext.Instance == null, 1500));
			}
		}

		[Fact]
		public void ARareOdinsSecondAbilitySendsAFifthOfAHitBackAtTheAttacker()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				// The new user's Odin at the Rare tier, which opens his second ability slot.
				StartAtMainScreen();
				var user = store.Find(ClientUserDataManager.Instance.UserData.UserId);
				var odin = user.InventoryHeroes.Single();
				odin.Tier = HeroTier.Rare;
				user.UpdateHero(odin);
				ReloginAt(user, GlobalCommon.CampaignRace.Area1, 1);
				global::Common.Assets.Scripts.Common.Random.InitializeOfflineSeed(1);
				Fight(1);
				GameStart.TouchThroughDialogue();
				Assert.True(PlayerHost.RunUntil(() => GamePlayContext.Instance != null, 3000));
				var changes = new List<(bool ai, int initial, int final)>();
				GamePlayContext.Instance.UnitHealthChanged += (unit, element, details, delayed) => changes.Add((unit.IsAI, details.InitialDamage, details.FinalDamage));

				// The first hit on Odin, then the change it sends back.
				System.Func<int> hit = () => changes.FindIndex(c => !c.ai && c.final > 0);
				Assert.NotNull(GameStart.MoveUntil(() => hit() >= 0 && hit() + 1 < changes.Count));
				var back = changes[hit() + 1];
				Assert.True(back.ai);
				Assert.InRange(back.initial, changes[hit()].final * 0.2f - 0.5f, changes[hit()].final * 0.2f + 0.5f);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		/// <summary>
		/// The main screen of a user with a team of three (a new user has one hero).
		/// </summary>
		static SellaRo.Assets.Scripts.Common.User.UserData StartAtMainScreen(GameServer.UserStore store)
		{
			StartAtMainScreen();
			var user = store.Find(ClientUserDataManager.Instance.UserData.UserId);
			GameStart.GiveTeamOfThree(store, user);
			ReloginAt(user, user.Campaign.Race, user.Campaign.LevelOrder);
			return user;
		}

		static void StartAtMainScreen()
		{
			GameStart.Run(true);
			Assert.True(PlayerHost.RunUntil(() => MainScreen.Instance != null && ScreenStack.Instance.GetScreen<StartupScreen>() == null
				&& PlayerHost.FindObject("Level1/CampaignLevelItem(Clone)/TouchArea") != null, 3000));
		}

		/// <summary>
		/// The server's user moved on to the level, then a relogin (as the settings screen does) and the
		/// main screen with that level's map.
		/// </summary>
		static void ReloginAt(SellaRo.Assets.Scripts.Common.User.UserData user, GlobalCommon.CampaignRace race, int levelOrder)
		{
			user.Campaign.Race = race;
			user.Campaign.LevelOrder = levelOrder;
			GameStart.Relogin();
			Assert.True(PlayerHost.RunUntil(() => PlayerHost.FindObject("Campaign" + race + "(Clone)/Level" + levelOrder + "/CampaignLevelItem(Clone)/CurrentLevelMark") != null, 3000));
		}

		/// <summary>
		/// The level's button on the campaign map, then Fight on its details screen.
		/// </summary>
		static void Fight(int levelOrder)
		{
			Assert.True(PlayerHost.Tap("Level" + levelOrder + "/CampaignLevelItem(Clone)/TouchArea"));
			Assert.True(PlayerHost.RunUntil(() => PlayerHost.FindObject("ButtonFight") != null, 300));
			Assert.True(PlayerHost.Tap("ButtonFight"));
		}

		/// <summary>
		/// The board's gems laid out so that no swap makes a line: each row is the one above moved two elements on.
		/// </summary>
		static void LayOutWithNoLine(GemBoard board)
		{
			foreach (var gem in board.Gems)
			{
				gem.Element = (GlobalCommon.GemElement)((gem.LogicLocation.X + 2 * gem.LogicLocation.Y) % 5);
			}
		}

		static IEnumerable<KeyValuePair<GemLocation, GemLocation>> Neighbours(GemBoard board)
		{
			for (int x = 0; x < board.Columns; x++)
			{
				for (int y = 0; y < board.Rows; y++)
				{
					if (x + 1 < board.Columns) { yield return new KeyValuePair<GemLocation, GemLocation>(new GemLocation(x, y), new GemLocation(x + 1, y)); }
					if (y + 1 < board.Rows) { yield return new KeyValuePair<GemLocation, GemLocation>(new GemLocation(x, y), new GemLocation(x, y + 1)); }
				}
			}
		}

		static string Key(GemLocation a, GemLocation b)
		{
			return a.X < b.X || a.X == b.X && a.Y < b.Y ? a.X + "," + a.Y + "-" + b.X + "," + b.Y : b.X + "," + b.Y + "-" + a.X + "," + a.Y;
		}
	}
}
