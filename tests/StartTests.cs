/*
 * Checks how the client starts: reaching the main screen and the daily bonus, going through the
 * startup screen again on a relogin, retrying when no server is running, and refusing to log in
 * when the client version file is judged too old. Each test runs the client with GameStart.Run,
 * waits on the screen stack, and compares the client data or the server's login records.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Client.Common.User;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.SceneStartup;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
	[Collection("Engine")]
	public class StartTests
	{
		[Fact]
		public void StartReachesTheMainScreenWithTheLoginsDataAndTheDailyBonus()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				// The wait below requires the daily bonus screen as well, since this user has not
				// logged in today.
				GameStart.Run(true);
				// The startup screen removes itself once the main screen and the bonus screen are up.
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance != null && ScreenStack.Instance.GetScreen<DailyBonusScreen>() != null
					&& ScreenStack.Instance.GetScreen<StartupScreen>() == null, 3000));

				var user = ClientUserDataManager.Instance.UserData;
				var stored = store.Find(user.UserId);
				Assert.NotNull(stored);
				Assert.Equal(stored.InventoryHeroes.Count, user.InventoryHeroes.Count);
				var main = ScreenStack.Instance.GetScreen<MainScreen>();
				Assert.NotNull(main);
				Assert.Equal(user.InventoryData.Gold.ToString(), main.GoldCount.text);
				Assert.Equal(user.InventoryData.Diamond.ToString(), main.DiamondCount.text);
				// The stamina label shows the current stamina over 10.
				Assert.Equal(user.CurrentStamina + "/10", main.StaminaCount.text);
				// A release build draws no entry to the debug screen.
				Assert.DoesNotContain("Open Debug Screen", PlayerHost.GuiButtonLabels);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void ReloginGoesThroughTheStartupScreenAgainAndBackToTheMainScreen()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				GameStart.Run(true);
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance != null && ScreenStack.Instance.GetScreen<MainScreen>() != null
					&& ScreenStack.Instance.GetScreen<StartupScreen>() == null, 3000));
				long userId = ClientUserDataManager.Instance.UserData.UserId;

				// As the settings screen does after connecting an account.
				TitleSceneStartup.Relogin = true;
				LevelTransition.LoadLevel("TitleScene", "LoadingScene", new List<string>(), new List<string>(), 10, true);
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<StartupScreen>() != null, 600));
				Assert.True(PlayerHost.RunUntil(() => !TitleSceneStartup.Relogin && ScreenStack.Instance.GetScreen<MainScreen>() != null
					&& ScreenStack.Instance.GetScreen<StartupScreen>() == null && GameObject.Find("LoadingScreenParent") == null, 3000));

				Assert.Equal(userId, ClientUserDataManager.Instance.UserData.UserId);
				// A single login record shows that the relogin did not create another user.
				Assert.Single(store.LastLoginDays);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void WithoutTheServerTheStartupScreenOffersARetryThatGoesOnOnceItIsUp()
		{
			// The client starts before any server runs, so the startup screen shows its popup with
			// a Retry button.
			GameStart.Run(true);
			Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance != null && ScreenStack.Instance.GetScreen<Popup>() != null
				&& ScreenStack.Instance.GetScreen<Popup>().ButtonCloseText.text == "Retry", 3000));
			Assert.NotNull(ScreenStack.Instance.GetScreen<StartupScreen>());
			Assert.Null(ScreenStack.Instance.GetScreen<MainScreen>());

			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				// The server is running by now, so pressing Retry goes on to the main screen and
				// records one login.
				ScreenStack.Instance.GetScreen<Popup>().ButtonClose.OnPointerClick(new PointerEventData(null));
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<MainScreen>() != null
					&& ScreenStack.Instance.GetScreen<StartupScreen>() == null, 3000));
				Assert.Single(store.LastLoginDays);
			}
		}

		[Fact]
		public void AClientOlderThanTheServerIsSentToTheStoreAndNeverLogsIn()
		{
			// A folder unique to this run keeps the copied resources apart from other runs and
			// from the source.
			string resources = Path.Combine(Path.GetTempPath(), "GameTests", System.Guid.NewGuid().ToString("N"), "Resources");
			CopyFolder(Path.Combine(GameServer.Program.SourceDirectory, "Resources"), resources);
			// The version file in the copy is replaced, and the client is expected to find this
			// version too old for the server.
			File.WriteAllText(Path.Combine(resources, "ClientVersion.txt"), "0\n9\n0\n");
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				GameStart.Run(true);
				// The client is pointed at the copied resources, so the changed version file is
				// the one it reads.
				PlayerHost.ResourcesRoot = resources;
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance != null && ScreenStack.Instance.GetScreen<Popup>() != null
					&& ScreenStack.Instance.GetScreen<Popup>().ContentTextBox.text.Contains("too old"), 3000));

				ScreenStack.Instance.GetScreen<Popup>().ButtonClose.OnPointerClick(new PointerEventData(null));
				PlayerHost.RunFrames(300);
				// Closing the popup opens exactly one URL, and no login is recorded on the server.
				Assert.Single(PlayerHost.OpenedUrls);
				Assert.Empty(store.LastLoginDays);
				Assert.Null(ScreenStack.Instance.GetScreen<MainScreen>());
			}
		}

		/// <summary>
		/// Copies every file under from into to, keeping the relative paths and creating folders as
		/// needed; File.Copy throws if a target file already exists.
		/// </summary>
		static void CopyFolder(string from, string to)
		{
			foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(to, Path.GetRelativePath(from, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
		}
	}
}
