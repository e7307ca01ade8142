/*
 * Drives the settings screen and the popups it opens: nickname, portrait, music, and connecting
 * Facebook or Google Play. Each test starts a server, logs in a stored user through the DailyTests
 * helpers, presses buttons or taps paths, and checks the server's record, the client's copy and
 * the labels. Some tests restart the client to show that a change was kept by the server or on the
 * device.
 */
using System.Collections.Generic;
using Assets.Scripts.Client.Audio;
using Assets.Scripts.Client.Common.User;
using GooglePlayGames;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.SceneStartup;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;
using Xunit;

namespace Tests
{
	[Collection("Engine")]
	public class SocialSettingsTests
	{
		/// <summary>
		/// Test three calls this again after changing the stored user and expects the settings and
		/// popups to reflect the change, so each call starts the client as the stored user before
		/// opening settings.
		/// </summary>
		static SettingsScreen StartInSettings(UserData user)
		{
			DailyTests.StartAs(user);
			return DailyTests.Open<SettingsScreen>(MainScreen.Instance.ButtonSettings);
		}

		[Fact]
		public void TheNicknameReachesTheServerAndTheUserAndSettingsCloses()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				UserData stored = DailyTests.LoggedInToday(store);
				SettingsScreen settings = StartInSettings(stored);
				UserNicknamePopup popup = DailyTests.Open<UserNicknamePopup>(settings.ButtonSetNickname);
				// The input field is tapped first so that the typed text goes into it.
				Assert.True(PlayerHost.Tap("InputField"));
				Assert.True(PlayerHost.Type("Ana"));
				DailyTests.Press(popup.ButtonOk);
				// The popup leaving the stack marks the end of the request; the server, the client
				// data and the settings label must then all show the name.
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<UserNicknamePopup>() == null, 600));

				Assert.Equal("Ana", stored.PlayerNickname);
				Assert.Equal("Ana", ClientUserDataManager.Instance.UserData.PlayerNickname);
				Assert.Equal("Ana", settings.PlayerNickname.text);
				DailyTests.Press(settings.ButtonClose);
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<SettingsScreen>() == null, 300));
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void ChoosingThePortraitAlreadySetSendsNothing()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				UserData stored = DailyTests.LoggedInToday(store);
				SettingsScreen settings = StartInSettings(stored);
				// Changed behind the client's back: a request from the popup would put it back.
				stored.PortraitId = 3;
				SetUserPortraitPopup popup = DailyTests.Open<SetUserPortraitPopup>(settings.ButtonSetPortrait);
				foreach (UserPortraitControl control in popup.PortraitsParent.GetComponentsInChildren<UserPortraitControl>())
				{
					// Only the control whose id equals the client's current portrait is chosen, so
					// confirming asks for no change.
					if (control.UserPortraitId == ClientUserDataManager.Instance.UserData.PortraitId)
					{
						DailyTests.Press(control.ClickButton);
					}
				}
				DailyTests.Press(popup.ButtonConfirm);
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<SetUserPortraitPopup>() == null, 300));
				PlayerHost.RunFrames(60);

				// The server keeps 3 and the client keeps 0, which shows that no request went out.
				Assert.Equal(3, stored.PortraitId);
				Assert.Equal(0, ClientUserDataManager.Instance.UserData.PortraitId);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		/// <summary>
		/// A new user's popup offers Odin's portrait, the user's own, and Yi's in black and white; Yi's picked then
		/// changes nothing. Once the server gives Yi, Yi's portrait is picked, reaches the server and shows after a restart.
		/// </summary>
		[Fact]
		public void ThePortraitPopupOffersOdinsPortraitAndYisOnceYiIsOwnedAndThePickShowsAfterARestart()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				UserData stored = DailyTests.LoggedInToday(store);
				SettingsScreen settings = StartInSettings(stored);
				SetUserPortraitPopup popup = DailyTests.Open<SetUserPortraitPopup>(settings.ButtonSetPortrait);
				// Ids 0 and 2 are Odin's and Yi's portraits; Portrait finds each by its id.
				UserPortraitControl odin = Portrait(popup, 0), yi = Portrait(popup, 2);
				// A portrait the user may pick uses its normal material; one not yet owned uses
				// the black and white material.
				Assert.NotSame(odin.BlackWhiteMaterial, odin.Portrait.material);
				Assert.Same(yi.BlackWhiteMaterial, yi.Portrait.material);
				DailyTests.Press(yi.ClickButton);
				DailyTests.Press(popup.ButtonConfirm);
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<SetUserPortraitPopup>() == null, 300));
				// Picking Yi before Yi is owned leaves the server at portrait 0.
				Assert.Equal(0, stored.PortraitId);

				// The hero is added on the server only, so the client learns of it when
				// StartInSettings starts it again.
				stored.AddHero(store.NewHero(store.Heroes.GetHeroOccupation("Player Hero Yi"), Common.Assets.Scripts.Common.HeroTier.Common));
				settings = StartInSettings(stored);
				popup = DailyTests.Open<SetUserPortraitPopup>(settings.ButtonSetPortrait);
				DailyTests.Press(Portrait(popup, 2).ClickButton);
				DailyTests.Press(popup.ButtonConfirm);
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<SetUserPortraitPopup>() == null, 300));
				Assert.Equal(2, stored.PortraitId);

				settings = StartInSettings(stored);
				// After another start, the settings screen's portrait sprite is named Yi.
				Assert.Equal("Yi", settings.UserPortrait.overrideSprite.name);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		static UserPortraitControl Portrait(SetUserPortraitPopup popup, int portraitId)
		{
			// Single throws if no control, or more than one, has the id.
			return System.Linq.Enumerable.Single(popup.PortraitsParent.GetComponentsInChildren<UserPortraitControl>(), c => c.UserPortraitId == portraitId);
		}

		[Fact]
		public void TheMusicSwitchedOffStaysOffAfterARestart()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				SettingsScreen settings = StartInSettings(DailyTests.LoggedInToday(store));
				Assert.True(settings.MusicSwitch.IsOn);
				// The switch is tapped through its touch area, as a user would, and after a few
				// frames the player's volume is 0.
				Assert.True(PlayerHost.Tap("MusicSwitch/TouchArea"));
				PlayerHost.RunFrames(10);
				Assert.False(settings.MusicSwitch.IsOn);
				Assert.Equal(0f, MusicTrackPlayer.Instance.Volume);

				// The player quits, and starts again on the same device.
				string device = PlayerHost.PersistentDataPath;
				// After quitting, the earlier device path is put back so the new run reads the
				// same device data, where the music setting was kept.
				PlayerHost.Quit();
				GameStart.Run(true);
				PlayerHost.PersistentDataPath = device;
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance != null && ScreenStack.Instance.GetScreen<MainScreen>() != null
					&& ScreenStack.Instance.GetScreen<StartupScreen>() == null, 3000));
				Assert.Equal(0f, MusicTrackPlayer.Instance.Volume);
				settings = DailyTests.Open<SettingsScreen>(MainScreen.Instance.ButtonSettings);
				Assert.False(settings.MusicSwitch.IsOn);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void ConnectingFacebookWithoutASignInEndsOnTheScreensErrorPath()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				SettingsScreen settings = StartInSettings(DailyTests.LoggedInToday(store));
				List<string> warnings = new List<string>();
				// Only warnings are collected, because the failed Facebook sign-in is reported as
				// a warning.
				Application.LogCallback log = (condition, stackTrace, type) => { if (type == LogType.Warning) { warnings.Add(condition); } };
				Application.logMessageReceived += log;
				try
				{
					DailyTests.Press(settings.ButtonFacebook);
					PlayerHost.RunFrames(60);
				}
				finally
				{
					// The handler is removed in finally, so it does not stay attached if pressing
					// the button throws.
					Application.logMessageReceived -= log;
				}

				// The error path leaves the button saying Disconnected, adds no Facebook id on the
				// server and shows no popup.
				Assert.Contains(warnings, w => w.StartsWith("Facebook login error"));
				Assert.Equal("Disconnected", settings.ButtonFacebookText.text);
				Assert.Empty(store.FacebookIds);
				Assert.Null(ScreenStack.Instance.GetScreen<Popup>());
				Assert.Empty(PlayerHost.Exceptions);
			}
		}

		[Fact]
		public void GooglePlayConnectWithAnAccountTheServerDoesNotKnowLogsInAgainAsThatAccount()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				UserData stored = DailyTests.LoggedInToday(store);
				SettingsScreen settings = StartInSettings(stored);
				// The Google Play panel must be showing, since its button is pressed next.
				Assert.True(settings.GooglePlayPanel.activeSelf);
				Assert.Equal("Disconnected", settings.ButtonGooglePlayGamesText.text);

				// The platform hands the client this account id on sign-in; the server has no user
				// with it yet.
				PlayGamesPlatform.TestAccountId = "g-2048";
				DailyTests.Press(settings.ButtonGooglePlayGames);
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<StartupScreen>() != null, 600));
				// The client goes back through the startup screen; the wait ends when Relogin has
				// been cleared and the main screen is up without the startup screen.
				Assert.True(PlayerHost.RunUntil(() => !TitleSceneStartup.Relogin && ScreenStack.Instance.GetScreen<MainScreen>() != null
					&& ScreenStack.Instance.GetScreen<StartupScreen>() == null, 3000));

				// The user id stays the same, and the new platform id is stored on both sides.
				Assert.Equal(stored.UserId, ClientUserDataManager.Instance.UserData.UserId);
				Assert.Equal("g-2048", ClientUserDataManager.Instance.UserData.PlatformSpecificUserId);
				Assert.Equal("g-2048", stored.PlatformSpecificUserId);
				Assert.Empty(PlayerHost.Exceptions);
			}
		}
	}
}
