using System.Linq;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using UnityEngine;
using Xunit;

namespace Tests
{
	[Collection("Engine")]
	public class DebugScreenTests
	{
		/// <summary>
		/// Starts on a device that has started before, and opens the debug screen with the button OnGUI draws.
		/// </summary>
		static void OpenDebugScreen()
		{
			GameStart.Run(true);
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
				GameObject.Find("CampaignLevelOrderInput").GetComponent<TMPro.TMP_InputField>().text = "5";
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

				// The next login's campaign map opens the levels up to the fifth.
				GameStart.Relogin();
				PlayerHost.RunFrames(10);
				var items = ScreenStack.Instance.GetScreen<MainScreen>().GetComponentsInChildren<CampaignLevelItem>()
					.ToDictionary(item => item.GetComponentInParent<CampaignLevelAnchor>().LevelOrder);
				Assert.True(items.Count > 5);
				foreach (var item in items)
				{
					Assert.Equal(item.Key <= 5, item.Value.TouchArea.interactable);
				}
				Assert.Empty(PlayerHost.Exceptions);
			}
		}
	}
}
