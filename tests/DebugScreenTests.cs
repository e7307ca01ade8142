using System.Linq;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	[Collection("Engine")]
	public class DebugScreenTests
	{
		/// <summary>
		/// Starts a development build on a device that has started before, and opens the debug screen with the button
		/// OnGUI draws.
		/// </summary>
		static void OpenDebugScreen()
		{
			GameStart.Run(true);
			PlayerHost.DebugBuild = true;
			Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance != null && ScreenStack.Instance.GetScreen<MainScreen>() != null
				&& ScreenStack.Instance.GetScreen<StartupScreen>() == null && PlayerHost.GuiButtonLabels.Contains("Open Debug Screen"), 3000));
			Assert.True(PlayerHost.Tap("Open Debug Screen"));
			Assert.True(PlayerHost.RunUntil(() => GameObject.Find("InGameDebugPanel") != null, 300));
			PlayerHost.RunFrames(2);
			// While the screen is open, the entry button isn't drawn.
			Assert.DoesNotContain("Open Debug Screen", PlayerHost.GuiButtonLabels);
		}

		static Popup WaitForPopup(string text)
		{
			Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<Popup>() != null
				&& ScreenStack.Instance.GetScreen<Popup>().ContentTextBox.text.Contains(text), 600));
			return ScreenStack.Instance.GetScreen<Popup>();
		}

		[Fact]
		public void GetResourcesRaisesGoldAndDiamondsOnTheServerAndOnTheMainScreen()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				OpenDebugScreen();
				var user = ClientUserDataManager.Instance.UserData;
				var stored = store.Find(user.UserId);
				int gold = stored.InventoryData.Gold;
				int diamond = stored.InventoryData.Diamond;

				Assert.True(PlayerHost.Tap("ButtonGetSomeResources"));
				WaitForPopup("Get resources successfully");

				Assert.Equal(gold + GameServer.CheatGetSomeResourcesHandler.Gold, stored.InventoryData.Gold);
				Assert.Equal(diamond + GameServer.CheatGetSomeResourcesHandler.Diamond, stored.InventoryData.Diamond);
				Assert.Equal(stored.InventoryData.Gold, user.InventoryData.Gold);
				Assert.Equal(stored.InventoryData.Diamond, user.InventoryData.Diamond);
				var main = ScreenStack.Instance.GetScreen<MainScreen>();
				Assert.Equal(user.InventoryData.Gold.ToString(), main.GoldCount.text);
				Assert.Equal(user.InventoryData.Diamond.ToString(), main.DiamondCount.text);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}
	

		[Fact]
		public void SettingTheCampaignProgressOpensTheLevelsUpToIt()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				OpenDebugScreen();
				var stored = store.Find(ClientUserDataManager.Instance.UserData.UserId);
				// The field's "1" deleted and 5 typed (the panel's int.Parse of the empty field throws in between).
				Assert.True(PlayerHost.Tap("CampaignLevelOrderInput"));
				Assert.True(PlayerHost.Key("Backspace"));
				Assert.IsType<System.FormatException>(Assert.Single(PlayerHost.Exceptions));
				PlayerHost.Exceptions.Clear();
				Assert.True(PlayerHost.Type("5"));
				Assert.True(PlayerHost.Tap("ButtonSetCampaignProgress"));
				WaitForPopup("Set campaign progress successfully");
				Assert.Equal(GlobalCommon.CampaignRace.Area1, stored.Campaign.Race);
				Assert.Equal(5, stored.Campaign.LevelOrder);
				Assert.Equal(5, ClientUserDataManager.Instance.UserData.Campaign.LevelOrder);

				// A level order past the area's levels is refused before anything is sent.
				GameObject.Find("CampaignLevelOrderInput").GetComponent<TMPro.TMP_InputField>().text = "99";
				Assert.True(PlayerHost.Tap("ButtonSetCampaignProgress"));
				WaitForPopup("within the range [1, 11]");
				Assert.Equal(5, stored.Campaign.LevelOrder);

				// The debug screen closed (its Close is the second; the daily bonus screen's is the first), the next
				// login's campaign map opens the levels up to the fifth.
				Assert.True(PlayerHost.Tap("ButtonClose:2"));
				GameStart.Relogin();
				PlayerHost.RunFrames(10);
				var items = ScreenStack.Instance.GetScreen<MainScreen>().GetComponentsInChildren<CampaignLevelItem>()
					.ToDictionary(item => item.GetComponentInParent<CampaignLevelAnchor>().LevelOrder);
				Assert.True(items.Count > 5);
				foreach (var item in items)
				{
					Assert.Equal(item.Key <= 5, item.Value.TouchArea.interactable);
				}

				// Area 2 chosen in the list, with level order 1: the next login's campaign panel shows Area2 and offers
				// the area switch.
				Assert.True(PlayerHost.Tap("Open Debug Screen"));
				PlayerHost.RunFrames(10);
				Assert.True(PlayerHost.Tap("CampaignRaceSelector"));
				Assert.True(PlayerHost.Tap("CampaignRaceSelector/Area 2"));
				Assert.Null(PlayerHost.FindObject("CampaignRaceSelector/Area 1"));
				GameObject.Find("CampaignLevelOrderInput").GetComponent<TMPro.TMP_InputField>().text = "1";
				Assert.True(PlayerHost.Tap("ButtonSetCampaignProgress"));
				WaitForPopup("Set campaign progress successfully");
				Assert.Equal(GlobalCommon.CampaignRace.Area2, stored.Campaign.Race);
				Assert.Equal(1, stored.Campaign.LevelOrder);
				GameStart.Relogin();
				Assert.True(PlayerHost.RunUntil(() => PlayerHost.FindObject("CampaignArea2(Clone)/Level1/CampaignLevelItem(Clone)/CurrentLevelMark") != null, 600));
				Assert.True(PlayerHost.Tap("ButtonSwitchArea"));
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<SwitchCampaignAreaScreen>() != null, 300));
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		/// <summary>
		/// In the first fight, the cheat panel turns a gem into the element chosen, and its damage switches win the fight;
		/// Home then plays the dialogue after Area1's first level, and the inventory's tutorial follows it.
		/// </summary>
		[Fact]
		public void TheCheatPanelActsOnTheFirstFightAndTheWinLeadsToTheDialogueAfterItAndTheInventorysTutorial()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				GameStart.Run(true);
				PlayerHost.DebugBuild = true;
				Assert.True(PlayerHost.RunUntil(() => MainScreen.Instance != null && ScreenStack.Instance.GetScreen<StartupScreen>() == null
					&& PlayerHost.FindObject("Level1/CampaignLevelItem(Clone)/TouchArea") != null, 3000));
				FightWithTheCheatPanel(1);
				Assert.True(PlayerHost.RunUntil(() => PlayerHost.FindObject("Tutorial_1_1(Clone)/ButtonClose") != null, 3000));
				Assert.True(PlayerHost.Tap("Tutorial_1_1(Clone)/ButtonClose"));
				var board = GamePlayContext.Instance.GemBoard;
				var element = board[2, 3].Element == GlobalCommon.GemElement.Fire ? GlobalCommon.GemElement.Water : GlobalCommon.GemElement.Fire;
				GameObject.Find("CreateNormalGemInputX").GetComponent<InputField>().text = "2";
				GameObject.Find("CreateNormalGemInputY").GetComponent<InputField>().text = "3";
				GameObject.Find("CreateNormalGemElementDropDown").GetComponent<TMPro.TMP_Dropdown>().value = (int)element;
				Assert.True(PlayerHost.Tap("ButtonCreateNormalGem"));
				Assert.Equal(element, board[2, 3].Element);
				WinWithTheCheatPanelAndGoHome();

				Assert.True(PlayerHost.RunUntil(() => MainScreen.Instance != null && DialogueManager.Instance.GetComponent<CanvasGroup>().blocksRaycasts, 3000));
				Assert.Equal("Isabel", DialogueManager.Instance.HeroNameText.text);
				Assert.Null(GameObject.Find("TutorialGoToInventoryScreen(Clone)"));
				GameStart.TouchThroughDialogue();
				Assert.True(PlayerHost.Tap("TutorialGoToInventoryScreen(Clone)/TouchArea"));
				PlayerHost.RunFrames(30);
				Assert.NotNull(GameObject.Find("TutorialAllocateHeroCardStep1(Clone)"));
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		/// <summary>
		/// The level's Fight, through its dialogue; then, on the gameplay scene, the debug screen's cheat panel.
		/// </summary>
		static void FightWithTheCheatPanel(int levelOrder)
		{
			Assert.True(PlayerHost.Tap("Level" + levelOrder + "/CampaignLevelItem(Clone)/TouchArea"));
			Assert.True(PlayerHost.RunUntil(() => PlayerHost.FindObject("ButtonFight") != null, 300));
			Assert.True(PlayerHost.Tap("ButtonFight"));
			GameStart.TouchThroughDialogue();
			Assert.True(PlayerHost.RunUntil(() => GamePlayContext.Instance != null && GamePlayContext.Instance.GemBoard != null, 3000));
			Assert.True(PlayerHost.Tap("Open Debug Screen"));
			PlayerHost.RunFrames(10);
			Assert.True(PlayerHost.Tap("CheatToggle"));
		}

		/// <summary>
		/// The cheat panel's damage switches on, then a line of gems a move until the victory, and Home.
		/// </summary>
		static void WinWithTheCheatPanelAndGoHome()
		{
			Assert.True(PlayerHost.Tap("TogglePlayer100XDamage"));
			Assert.True(PlayerHost.Tap("ToggleEnemyFixed1Damage"));
			Assert.True(PlayerHost.Tap("ButtonClose"));
			Assert.Null(GameStart.MoveUntil(() => false));
			Assert.NotNull(ScreenStack.Instance.GetScreen<VictoryPopup>());
			Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<CampaignFightEndScreen>() != null, 600));
			PlayerHost.Step();
			Assert.True(PlayerHost.RunUntil(() => PlayerHost.FindObject("HomeButton") != null, 1500));
			Assert.True(PlayerHost.Tap("HomeButton"));
		}

		/// <summary>
		/// Area1's fifth level won: the shop's tutorials show one after the other, once each; the diamonds the first
		/// gives buy the small hero pack on the server too, and the purchase's Home leads to the last one.
		/// </summary>
		[Fact]
		public void AfterAreaOnesFifthLevelTheShopsTutorialsBuyTheSmallHeroPackWithTheDiamondsTheyGive()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				GameStart.Run(true);
				PlayerHost.DebugBuild = true;
				Assert.True(PlayerHost.RunUntil(() => MainScreen.Instance != null && ScreenStack.Instance.GetScreen<StartupScreen>() == null, 3000));
				var stored = store.Find(ClientUserDataManager.Instance.UserData.UserId);
				GameStart.GiveTeamOfThree(store, stored);
				stored.Campaign.LevelOrder = 5;
				GameStart.Relogin();
				Assert.True(PlayerHost.RunUntil(() => PlayerHost.FindObject("Level5/CampaignLevelItem(Clone)/CurrentLevelMark") != null, 600));
				FightWithTheCheatPanel(5);
				WinWithTheCheatPanelAndGoHome();

				var chain = new[] { "TutorialShop_YouGotDiamonds", "TutorialShop_GoToShop", "TutorialShop_Introduction", "TutorialShop_BuyHeroPack" };
				int cards = stored.InventoryHeroes.Count + stored.InventoryHeroes.Sum(h => h.Experience);
				foreach (string tutorial in chain)
				{
					Assert.True(PlayerHost.RunUntil(() => PlayerHost.FindObject(tutorial + "(Clone)/TouchArea") != null, 600), tutorial);
					Assert.True(PlayerHost.Tap(tutorial + "(Clone)/TouchArea"));
				}
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<PurchaseSuccessScreen>() != null, 600));
				Assert.Equal(0, stored.InventoryData.Diamond);
				Assert.True(stored.InventoryHeroes.Count + stored.InventoryHeroes.Sum(h => h.Experience) > cards);
				Assert.True(PlayerHost.RunUntil(() => PlayerHost.FindObject("HomeButton") != null, 1500));
				Assert.True(PlayerHost.Tap("HomeButton"));
				Assert.True(PlayerHost.RunUntil(() => PlayerHost.FindObject("TutorialShop_BackToInventory(Clone)/TouchArea") != null, 600));
				Assert.True(PlayerHost.Tap("TutorialShop_BackToInventory(Clone)/TouchArea"));
				PlayerHost.RunFrames(30);
				Assert.All(chain, t => Assert.Null(GameObject.Find(t + "(Clone)")));
				Assert.Empty(PlayerHost.Exceptions);
			}
		}
	}
}
