using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.SceneStartup;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests
{
	/// <summary>
	/// Starts the game as a new process of the player would: a fresh engine and data folder, the player's
	/// own scenes, the server setting on this machine, then TitleScene.
	/// </summary>
	public static class GameStart
	{
		public static void Run(bool deviceStartedBefore)
		{
			PlayerHost.Reset();
			PlayerHost.LogToConsole = false;
			string data = Path.Combine(Path.GetTempPath(), "GameTests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(data);
			PlayerHost.PersistentDataPath = data;
			PlayerHost.ResourcesRoot = Path.Combine(GameServer.Program.SourceDirectory, "Resources");
			PlayerHost.BundlesRoot = Path.Combine(GameServer.Program.SourceDirectory, "Bundles");
			RestoreStatics();
			// The game's draws (gems, turn order, hits) fall the same way in every run of a test.
			Common.Assets.Scripts.Common.Random.InitializeOfflineSeed(0);
			HttpMessageManager.ServerBaseUrl = HttpMessageManager.LocalServerBaseUrl;
			if (deviceStartedBefore)
			{
				StartupScreen.SetFirstTimeEver(false);
			}
			Player.Scenes.Register();
			SceneManager.LoadScene(Player.Scenes.TitleScene);
		}

		static List<Action> s_Restore;

		/// <summary>
		/// The scripts' static fields as a new process has them: taken before the first start, put back
		/// (collections with their first contents) before each later one.
		/// </summary>
		static void RestoreStatics()
		{
			if (s_Restore != null)
			{
				s_Restore.ForEach(restore => restore());
				return;
			}
			s_Restore = new List<Action>();
			var assemblies = new[] { typeof(TitleSceneStartup).Assembly, typeof(iTween).Assembly };
			foreach (var field in assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters)
				.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(f => !f.IsLiteral))
			{
				object value = field.GetValue(null);
				if (!field.IsInitOnly)
				{
					s_Restore.Add(() => field.SetValue(null, value));
				}
				var dictionary = value as IDictionary;
				var list = value as IList;
				if (dictionary != null && !dictionary.IsReadOnly)
				{
					var keys = dictionary.Keys.Cast<object>().ToList();
					var values = keys.Select(k => dictionary[k]).ToList();
					s_Restore.Add(() => { dictionary.Clear(); for (int i = 0; i < keys.Count; i++) dictionary.Add(keys[i], values[i]); });
				}
				else if (list != null && !list.IsFixedSize)
				{
					var items = list.Cast<object>().ToList();
					s_Restore.Add(() => { list.Clear(); items.ForEach(i => list.Add(i)); });
				}
			}
		}

		/// <summary>
		/// A new start of the player on a device that started before, as the server's user, up to the main screen; device
		/// sets the test's store and ads once the engine is new.
		/// </summary>
		public static void Restart(int userId, Action device = null)
		{
			Run(true);
			PlayerPrefs.SetInt("UserIdPlayerPref", userId);
			if (device != null)
			{
				device();
			}
			Xunit.Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance != null && ScreenStack.Instance.GetScreen<MainScreen>() != null
				&& ScreenStack.Instance.GetScreen<StartupScreen>() == null, 3000));
		}

		/// <summary>
		/// Logs in again through the title and loading scenes, as the settings screen does, and waits for the main screen.
		/// </summary>
		public static void Relogin()
		{
			TitleSceneStartup.Relogin = true;
			SellaRo.Assets.Scripts.Client.GamePlay.PendingActions.LevelTransition.LoadLevel("TitleScene", "LoadingScene", new List<string>(), new List<string>(), 10, true);
			Xunit.Assert.True(PlayerHost.RunUntil(() => ScreenStack.Instance.GetScreen<StartupScreen>() != null, 600));
			Xunit.Assert.True(PlayerHost.RunUntil(() => !TitleSceneStartup.Relogin && ScreenStack.Instance.GetScreen<MainScreen>() != null
				&& ScreenStack.Instance.GetScreen<StartupScreen>() == null, 3000));
		}

		/// <summary>
		/// As a user does while a dialogue runs: a touch on its panel for each of its comments, until it ends.
		/// </summary>
		public static void TouchThroughDialogue()
		{
			while (SellaRo.Assets.Scripts.Client.Common.DialogueManager.Instance.GetComponent<CanvasGroup>().blocksRaycasts)
			{
				Xunit.Assert.True(PlayerHost.Tap("DialogueManager/TouchArea"));
				PlayerHost.RunFrames(30);
			}
		}

		/// <summary>
		/// The stored user's team grows to three, as after Area1's third level (a new user starts with one hero of
		/// the Original tier, which Area1-2's win raises): for fights that are not the first run's.
		/// </summary>
		public static void GiveTeamOfThree(GameServer.UserStore store, SellaRo.Assets.Scripts.Common.User.UserData user)
		{
			user.InventoryHeroes.ForEach(h => { h.Tier = Common.Assets.Scripts.Common.HeroTier.Common; user.UpdateHero(h); });
			foreach (var occupation in store.PlayableOccupations.Skip(user.InventoryHeroes.Count).Take(3 - user.InventoryHeroes.Count))
			{
				var hero = store.NewHero(occupation, Common.Assets.Scripts.Common.HeroTier.Common);
				user.AddHero(hero);
				user.EquipHero(hero, 0, user.InventoryHeroes.Count == 2, user.InventoryHeroes.Count == 2 ? 1 : 0);
			}
		}

		static readonly string[] Tutorials = { "Tutorial_1_1", "Tutorial_1_2", "Tutorial_1_3", "Tutorial_1_4", "Tutorial_1_7_ElementShard", "TutorialLongPressOnHeroCard" };

		/// <summary>
		/// The board once it is the user's move on a settled board (every slot holds a gem, a swap makes a line) and
		/// a drag would start it, or null when the fight has ended. Dialogues and tutorial pages on the way go on with a tap.
		/// </summary>
		public static GemBoard WaitForMyMove()
		{
			for (int frame = 0; frame < 3000; frame++)
			{
				if (ScreenStack.Instance.GetScreen<VictoryPopup>() != null || ScreenStack.Instance.GetScreen<DefeatPopup>() != null)
				{
					return null;
				}
				GemBoard board = GamePlayContext.Instance != null && GamePlayContext.Instance.TurnManager != null ? GamePlayContext.Instance.GemBoard : null;
				if (board != null && board.Interactive && board.GetComponent<GemBoardDragHandler>().AllowNewDrag
					&& Enumerable.Range(0, board.Columns * board.Rows).All(i => board[i % board.Columns, i / board.Columns] != null)
					&& GemBoardAnalyzer.FindAllPossibleSwaps(board, GlobalCommon.GemElement.Gold).Count > 0)
				{
					return board;
				}
				if (!(SellaRo.Assets.Scripts.Client.Common.DialogueManager.Instance.GetComponent<CanvasGroup>().blocksRaycasts && PlayerHost.Tap("DialogueManager/TouchArea"))
					&& !Tutorials.Any(t => PlayerHost.Tap(t + "(Clone)/ButtonClose")))
				{
					PlayerHost.Step();
				}
			}
			Xunit.Assert.Fail("The user's move never came on a settled board with a swap.");
			return null;
		}

		/// <summary>
		/// The user's moves, each the first drag that makes a line, until the condition holds on a move of the user
		/// (then the board) or the fight has ended (then null).
		/// </summary>
		public static GemBoard MoveUntil(Func<bool> condition)
		{
			GemBoard board = WaitForMyMove();
			for (int move = 0; move < 60 && board != null && !condition(); move++)
			{
				var swap = GemBoardAnalyzer.FindAllPossibleSwaps(board, GlobalCommon.GemElement.Gold).First().Swap;
				DragGem(board, swap.First, swap.Second);
				board = WaitForMyMove();
			}
			return board;
		}

		/// <summary>
		/// In the Heroes tab: the first inventory hero the first set lacks, its Equip, then the set's slot.
		/// </summary>
		public static void EquipUnequippedHero(string slot)
		{
			var equipped = ClientUserDataManager.Instance.UserData.Set1FrontRowHeroes.Values.Concat(ClientUserDataManager.Instance.UserData.Set1BackRowHeroes.Values).Select(h => h.HeroId).ToList();
			var slots = MainScreen.Instance.GetComponentInChildren<SellaRo.Assets.Scripts.Client.UI.Controls.CardSelectionPanel>().InventoryPanel.Slots;
			Xunit.Assert.True(PlayerHost.Tap("Items/InventorySlot(Clone):" + (slots.FindIndex(s => !equipped.Contains(s.ItemHero.HeroData.HeroId)) + 1) + "/SlotBase/HeroCardUINew(Clone)"));
			Xunit.Assert.True(PlayerHost.RunUntil(() => PlayerHost.Tap("m_Content/Buttons/ButtonEquip"), 300));
			Xunit.Assert.True(PlayerHost.Tap("Set1/" + slot));
			PlayerHost.RunFrames(30);
		}

		/// <summary>
		/// A finger's drag from one gem to the other, where the dump shows them.
		/// </summary>
		public static void DragGem(GemBoard board, GemLocation from, GemLocation to)
		{
			Vector3 fromPoint = PlayerHost.ScreenPoint(board[from.X, from.Y].gameObject);
			Vector3 toPoint = PlayerHost.ScreenPoint(board[to.X, to.Y].gameObject);
			Xunit.Assert.True(PlayerHost.Drag(fromPoint.x + "," + fromPoint.y, toPoint.x + "," + toPoint.y));
		}

		public static GameServer.Server Server(out GameServer.UserStore store)
		{
			store = new GameServer.UserStore(GameServer.Program.SourceDirectory);
			GameServer.Server server = GameServer.Program.Create("127.0.0.1", 50444, store);
			server.Start();
			return server;
		}
	}
}
