using System.Collections.Generic;
using Assets.Scripts.Client.Common.User;
using Scripts.Client.GamePlay;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using UnityEngine;
using Xunit;

namespace Tests
{
	[Collection("Engine")]
	public class FirstRunTests
	{
		/// <summary>
		/// A new device: the introduction, the nickname, the dialogue before Area1's first level touch by touch, then the
		/// first fight and its first tutorial.
		/// </summary>
		[Fact]
		public void ANewDevicesFirstStartGoesThroughTheIntroductionNicknameAndDialogueToTheFirstFight()
		{
			GameServer.UserStore store;
			using (GameStart.Server(out store))
			{
				GameStart.Run(false);
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance != null && ScreenStack.Instance.GetScreen<UserNicknamePopup>() != null
					&& ScreenStack.Instance.GetScreen<StartupScreen>() == null, 3000));
				Assert.NotNull(ScreenStack.Instance.GetScreen<CampaignIntroductionScreen>());
				Assert.Null(ScreenStack.Instance.GetScreen<MainScreen>());
				// The login's daily bonus is pushed after the introduction has faded in, over the popup that it opens then.
				var bonus = ScreenStack.Instance.GetScreen<DailyBonusScreen>();
				Assert.NotNull(bonus);
				Assert.True(PlayerHost.RunUntil(() => bonus.ButtonClose.interactable, 600));
				Assert.True(PlayerHost.Tap("ButtonClose"));
				Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<DailyBonusScreen>() == null, 300));

				var popup = ScreenStack.Instance.GetScreen<UserNicknamePopup>();
				Assert.False(popup.ButtonClose.gameObject.activeSelf);
				popup.InputField.text = "Ana";
				Assert.True(PlayerHost.Tap("ButtonOk"));
				var dialogue = DialogueManager.Instance;
				Assert.True(PlayerHost.RunUntil(() => dialogue.HeroNameText.text == "Odin", 600));
				var user = ClientUserDataManager.Instance.UserData;
				Assert.Equal("Ana", user.PlayerNickname);
				Assert.Equal("Ana", store.Find(user.UserId).PlayerNickname);

				// Node by node: each touch shows the next comment, the last one ends the dialogue and sends the join.
				var shown = new List<string>();
				for (int touch = 0; touch < 3; touch++)
				{
					PlayerHost.RunFrames(60);
					shown.Add(dialogue.HeroNameText.text + ": " + dialogue.Contents.text);
					Assert.Null(GamePlayContext.Instance);
					Assert.True(PlayerHost.Tap("DialogueManager/TouchArea"));
				}
				Assert.Equal(new[]
				{
					"Odin: Monsters are coming down the road to the village.",
					"Odin: I hold them here. Match three gems or more to charge my attacks!",
					"Odin: Someone is fighting up the road. Hold on, I am coming!",
				}, shown);

				Assert.True(PlayerHost.RunUntil(() => GamePlayContext.Instance != null && GameObject.Find("Tutorial_1_1(Clone)") != null, 3000));
				Assert.Empty(PlayerHost.Exceptions);
			}
		}
	}
}
