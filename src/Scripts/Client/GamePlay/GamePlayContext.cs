/*
 * Runs one battle scene as a single MonoBehaviour that other battle code reaches through the
 * static Instance. Start builds the gem board, HUD and camera, then either creates both armies for
 * a campaign fight or waits for the network to supply them, plays the jump-ins and starts the turn
 * manager. The object holds the shared battle state: both formations, the live unit lists, dead
 * hero ids, and the wave and turn counters. Battle code reports events through the Fire methods,
 * which pass them on to subscribers. After each action, CheckAndHandleEndGameOrNextWave chooses
 * between defeat, victory, the next wave and the next turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Audio;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities;
using Assets.Scripts.Client.GamePlay.Configs;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.Helpers;
using SellaRo.Assets.Scripts.Client.GamePlay;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.Battle;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.Network;
using SellaRo.Assets.Scripts.Client.UI;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using SellaRo.Assets.Scripts.Common.User;
using Common.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Battle;
using Scripts.Client.GamePlay.Battle.BattleFormation;
using Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.Screens;
using UnityEngine;
using UnityEngine.Networking;
using InGameHUD = SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD;

namespace Scripts.Client.GamePlay
{
	public class GamePlayContext : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake and cleared in OnDestroy, so it is null before the scene object wakes and
		/// after it is destroyed.
		/// </summary>
		public static GamePlayContext Instance;
		/// <summary>
		/// Reset to zero each time Start runs.
		/// </summary>
		public int DeadEnemyCount;
		public GameObject InGameBlackOverlayParent;

		public BattleUnitTurnManager TurnManagerPrefab;
		public GemBoard GemBoard;
		public LocalPlayer LocalPlayerPrefab;
		public CampaignAIPlayer CampaignAIPlayerPrefab;

		/// <summary>
		/// Assigned by StartTurnManager: a fresh BattleUnitTurnManager in campaign mode, or the
		/// existing OnlineBattleUnitTurnManager singleton online. It stays null until then, so no
		/// method that reads it may run earlier.
		/// </summary>
		[HideInInspector]
		public IBattleUnitTurnManager TurnManager;

		/// <summary>
		/// Static, so these fight fields outlive the scene object. Race and level order drive
		/// dialogues, tutorials, wave counts and analytics, and WonPreviousFight is written when a
		/// campaign battle ends.
		/// </summary>
		public static long CurrentFightId { get; set; }
		public static GlobalCommon.CampaignRace CurrentFightRace { get; set; }
		public static int CurrentFightLevelOrder { get; set; }
		public static bool WonPreviousFight { get; set; }
		public static bool CampaignProgressChangedAfterPreviousFight { get; set; }

		public static List<bool> ElementShardDrops { get; set; }

		public static GlobalCommon.GemElement ElementShardElement { get; set; }
		public List<int> BurstedElementShards = new List<int>();

		[HideInInspector]
		public Scripts.Client.UI.Screens.ActionProgressQueue ActionProgressQueue;

		public List<GameObject> GamePlayObjects = new List<GameObject>();

		public OnlineBattleUnitTurnManager OnlineTurnManagerPrefab;
		public GameObject OnlinePlayerPrefab;

		/// <summary>
		/// Chooses between the campaign path and the network path in Start, StartTurnManager and
		/// CheckAndHandleEndGameOrNextWave. ResurrectHero refuses to run while it is true.
		/// </summary>
		[SerializeField]
		public bool IsOnlineMode = false;

		/// <summary>
		/// Army size taken right after the campaign army is created. GoToFightEndScreen compares
		/// MyUnits.Count with it to decide whether every hero survived.
		/// </summary>
		public int MyUnitsCount;

        /// <summary>
        /// In online mode, Start polls this each frame before assigning units. Awake resets it to
        /// false.
        /// </summary>
        public bool NetworkSetupReady = false;

		/// <summary>
		/// In campaign mode these hold a LocalPlayer and a CampaignAIPlayer. Online they hold
		/// OnlinePlayers from OnOnlineModeArmyCreated, and only then do the LocalPlayer and
		/// RemotePlayer properties return non-null.
		/// </summary>
		public IPlayer Me;
		public IPlayer Opponent;

		[HideInInspector]
		public BattleFormation MyTeamFormation;
		[HideInInspector]
		public BattleFormation EnemyTeamFormation;

		[SerializeField]
		public GameObject MyTeamFormationParent;
		[SerializeField]
		public GameObject EnemyTeamFormationParent;
		public List<GameObject> MyHeroSlots;
		public List<GameObject> EnemyHeroSlots;

		/// <summary>
		/// CheckAndHandleEndGameOrNextWave reads an empty MyUnits as defeat and an empty EnemyUnits
		/// as the wave being cleared. CreateArmy fills them through out parameters.
		/// </summary>
		public List<BattleUnit> MyUnits = new List<BattleUnit>();
		public List<BattleUnit> EnemyUnits = new List<BattleUnit>();
		/// <summary>
		/// FireUnitDieEvent adds the id of each dying local, non-AI unit. ResurrectHero requires
		/// the id to be listed and removes it.
		/// </summary>
		public List<long> MyDeadUnitIds = new List<long>();
		/// <summary>
		/// Filled by LoadHitEffectPrefabs during Start and cleared in OnDestroy. GetHitEffectPrefab
		/// throws KeyNotFoundException for any type asked for before loading or not among the
		/// thirteen entries.
		/// </summary>
		private readonly Dictionary<BattleAbility.HitEffectType, GameObject> _hitEffectMap = 
			new Dictionary<BattleAbility.HitEffectType, GameObject>();

		/// <summary>
		/// Reset to 0 in StartTurnManager and incremented in FireTurnStartedEvent before its
		/// handlers run, so handlers of the first turn already see 1.
		/// </summary>
		public int TurnCount;
		
        /// <summary>
        /// One-based. AssignCampaignBattleUnitsAndWaitForStart resets it to 1, and
        /// ProceedToNextWave increments it before building the next wave.
        /// </summary>
        public int CurrentWave = 1;
        public BattleUnit AbilityTarget { get; private set; }

		[HideInInspector]
		public bool GamePlayLoadFinished = false;

		/// <summary>
		/// Start waits frame by frame until this becomes true. This class never sets it.
		/// </summary>
		[HideInInspector]
        public bool GamePlayCanStart = false;

		public Camera GamePlayMainCamera { get; private set; }
		public Camera UICamera { get; private set; }

		/// <summary>
		/// Only ever stopped and cleared, by SwitchGemBoardBlackOverlay.
		/// </summary>
		private ITweenHelper _gemBoardOverlayFadeAnimation;
		
        public bool NetworkStarted { get; private set; }

		/// <summary>
		/// The as-cast yields null when Me is not an OnlinePlayer, as in campaign mode.
		/// </summary>
		public OnlinePlayer LocalPlayer
		{
			get { return Me as OnlinePlayer; }
		}

		public OnlinePlayer RemotePlayer
		{
			get { return Opponent as OnlinePlayer; }
		}

		public event Action<Gem> BurstingGem;

		public event Action<IBattleUnitTurn> TurnEnded;
		public event Action<IBattleUnitTurn, bool, bool> TurnStarted;

		public event Action<IBattleUnitTurn> TurnVisualStarted;

		public event Action<bool, int> TurnTimerCountDown;

		public event Action<BattleUnit, GlobalCommon.GemElement> UnitGetsHit;
		public event Action<BattleUnit> OnUnitDie;
		public event Action<BattleUnit> UnitResurrected;
		public event Action AllMyUnitsDead;
		public event Action AllEnemyUnitsThisWaveDead;

		public event Action<BattleUnit> UnitSpeedChanged;

		public event Action<BattleAbility, int> BattleAbilityEnergyChanged;

		public event Action<BattleUnit, GlobalCommon.GemElement, HeroCard.HealthChangeDetails, bool> UnitHealthChanged;

		public event Action<BattleUnit, bool> UnitSetAsTarget;

		public event Action<GemLocation, int> ComboCountChanged;

		public event Action<GlobalCommon.CampaignRace, int, int> OnProceedToNextWave;

		public event Action<bool> OnlineModeClientDisconnected;

		public event Action<BattleUnit, int, BurstResults> DamageAccumulated;

		public event Action<BattleUnit> TargetSelected;
		public event Action TargetSelectionStarted;
		public event Action<bool> InvalidMeleeTargetClicked;

		/// <summary>
		/// This nested five-argument delegate is picked only when Action is written with five type
		/// arguments inside this class. Other arities still resolve to System.Action, and none of
		/// the events here take five arguments.
		/// </summary>
		public delegate void Action<T1, T2, T3, T4, T5>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5);

		public event Action<GlobalCommon.GemElement, int, int> ElementShardCaptured;

		public event Action GemBoardShuffle;

		public event Action LocalUserUsedBattleAbility;

		public event Action<bool, BattleFormationBuff.BattleFormationType, int> BattleFormationBuffActivated;

		public event Action<bool, bool, int, int> PlayerComboCountAccumulated;

		/// <summary>
		/// Runs before Start. Both cameras are found by tag, so a missing tag makes FindWithTag
		/// return null and the GetComponent call throw.
		/// </summary>
		void Awake () 
		{
            Instance = this;
            NetworkSetupReady = false;

            GamePlayMainCamera = GameObject.FindWithTag("GamePlayCamera").GetComponent<Camera>();
            UICamera = GameObject.FindWithTag("UICamera").GetComponent<Camera>();
		}
		
		void OnGUI()
		{
			if(IsOnlineMode == false) return;
		}
		
		/// <summary>
		/// Online mode calls this once per side. The list reference is stored as given, and
		/// AssignOnlineBattleUnitsAndWaitForStart later needs both formations, so both sides must
		/// have been reported by then.
		/// </summary>
		public void OnOnlineModeArmyCreated(
			bool isLocalPlayer,
			OnlinePlayer player,
			BattleFormation teamFormation, 
			List<BattleUnit> allUnits)
		{
			if (isLocalPlayer)
			{
				Me = player;
				MyTeamFormation = teamFormation;
                MyUnits = allUnits;
			}
			else
			{
                Opponent = player;
                EnemyTeamFormation = teamFormation;
                EnemyUnits = allUnits;
            }
        }
		
		/// <summary>
		/// Each asset is loaded and stored under its effect type. The map is cleared first because
		/// Dictionary.Add throws on a duplicate key if loading repeats. The single yield only
		/// delays completion by one frame.
		/// </summary>
		private IEnumerator LoadHitEffectPrefabs()
		{
			_hitEffectMap.Clear();
			
			_hitEffectMap.Add(BattleAbility.HitEffectType.HitSharpWeapon, 
				ResourceManager.LoadAsset<GameObject>("GamePlay", "Common/Prefabs/Hit/HitSharpWeapon"));
			_hitEffectMap.Add(BattleAbility.HitEffectType.HitBluntWeapon, 
				ResourceManager.LoadAsset<GameObject>("GamePlay", "Common/Prefabs/Hit/HitBluntWeapon"));
			_hitEffectMap.Add(BattleAbility.HitEffectType.HitBareHanded, 
				ResourceManager.LoadAsset<GameObject>("GamePlay", "Common/Prefabs/Hit/HitBareHanded"));
			_hitEffectMap.Add(BattleAbility.HitEffectType.HitBareHandedStrong, 
				ResourceManager.LoadAsset<GameObject>("GamePlay", "Common/Prefabs/Hit/HitBareHandedStrong"));
			_hitEffectMap.Add(BattleAbility.HitEffectType.HitArrow, 
				ResourceManager.LoadAsset<GameObject>("GamePlay", "Common/Prefabs/Hit/HitArrow"));
			_hitEffectMap.Add(BattleAbility.HitEffectType.HitMagicGeneric, 
				ResourceManager.LoadAsset<GameObject>("GamePlay", "Common/Prefabs/Hit/HitMagicGeneric"));
			_hitEffectMap.Add(BattleAbility.HitEffectType.HitMagicGold, 
				ResourceManager.LoadAsset<GameObject>("GamePlay", "Common/Prefabs/Hit/HitMagicGold"));
			_hitEffectMap.Add(BattleAbility.HitEffectType.HitMagicWood, 
				ResourceManager.LoadAsset<GameObject>("GamePlay", "Common/Prefabs/Hit/HitMagicWood"));
			_hitEffectMap.Add(BattleAbility.HitEffectType.HitMagicWater, 
				ResourceManager.LoadAsset<GameObject>("GamePlay", "Common/Prefabs/Hit/HitMagicWater"));
			_hitEffectMap.Add(BattleAbility.HitEffectType.HitMagicFire, 
				ResourceManager.LoadAsset<GameObject>("GamePlay", "Common/Prefabs/Hit/HitMagicFire"));
			_hitEffectMap.Add(BattleAbility.HitEffectType.HitMagicEarth, 
				ResourceManager.LoadAsset<GameObject>("GamePlay", "Common/Prefabs/Hit/HitMagicEarth"));
			_hitEffectMap.Add(BattleAbility.HitEffectType.Heal, 
				ResourceManager.LoadAsset<GameObject>("GamePlay", "Common/Prefabs/Hit/Heal"));
			_hitEffectMap.Add(BattleAbility.HitEffectType.Cure, 
				ResourceManager.LoadAsset<GameObject>("GamePlay", "Common/Prefabs/Hit/Cure"));
			yield return null;
        }

		/// <summary>
		/// Plain indexer lookup, so an unloaded or unmapped type throws rather than returning null.
		/// </summary>
		public GameObject GetHitEffectPrefab(BattleAbility.HitEffectType effectType)
		{
			return _hitEffectMap[effectType];
		}

		/// <summary>
		/// Unity runs this as a coroutine because it returns IEnumerator. Each stage waits for the
		/// one before it: hit effects, gem prefabs, board, HUD, the start signal, board fade-in,
		/// then unit assignment.
		/// </summary>
		private IEnumerator Start()
		{
			ScreenStack.Instance.MainCamera = UICamera;
			GemBoard.Interactive = false;
			DeadEnemyCount = 0;
			
			// The overlay parent is activated but both overlays are snapped to transparent, so the
			// board starts visible without a black screen.
			InGameBlackOverlayParent.SetActive(true);
			SwitchInGameBlackOverlay(false, true);
			SwitchGemBoardBlackOverlay(false, true);
			
			yield return PendingAction.CreateNew("Load Hit Effect Prefabs", LoadHitEffectPrefabs).Coroutine;
		    
			// Gem slots and random gems can only be built after GemBoard reports its prefabs
			// loaded.
			while (GemBoard.GemPrefabsLoadFinished == false)
			{
				yield return null;
			}

			yield return StartCoroutine(GemBoard.CreateGemSlotsAndBackground());
			yield return StartCoroutine(GemBoard.PopulateRandomGems(true));

			yield return StartCoroutine(ScreenStack.Instance.PushScreenNew<Scripts.Client.UI.Screens.InGameHUD>());

			yield return ResourceManager.InstantiateRectTransformPrefabAsync("InGameHUD", "ActionProgressQueueNew").Coroutine;

			// Lifts the camera by the fade-in distance. FadeinCamera later moves it back down by
			// the same distance, for example from y=5 to y=0 when the setting is 5.
			GamePlayMainCamera.transform.position += new Vector3(0, BattleSettings.Instance.GamePlayCameraFadeinDistance, 0);
			
			// Tells the scene startup that loading is done. The battle itself still waits for
			// GamePlayCanStart.
			SellaRo.Assets.Scripts.Client.SceneStartup.SceneStartup.Instance.IsDone = true;
			yield return null;

			while (GamePlayCanStart == false)
			{
				yield return null;
			}
			
			SideBars.ShouldShow = false;
			yield return StartCoroutine(GemBoard.Fadein());

			if (IsOnlineMode == false)
			{
				yield return StartCoroutine(AssignCampaignBattleUnitsAndWaitForStart());
			}
			else
			{
				// The online path needs both formations set by OnOnlineModeArmyCreated before
				// AssignOnlineBattleUnitsAndWaitForStart runs, and it waits on this flag for that.
				while (this.NetworkSetupReady == false)
				{
					yield return null;
				}

				InGameDebugManager.Instance.Append("The random seed is set to " + SyncData.Instance.RandomSeed);
				AssignOnlineBattleUnitsAndWaitForStart();
			}
			
		}
		
		void OnDestroy()
		{
			Instance = null;
			_hitEffectMap.Clear();
		}

		/// <summary>
		/// Campaign only. It checks that the hero is listed as dead, finds its row and slot in the
		/// equipped hero set, revives it, seats it in the matching formation slot, and hands it
		/// back to the turn manager. The returned jump-in action is left for the caller to run.
		/// </summary>
		public PendingAction ResurrectHero(long heroId)
		{
			if (IsOnlineMode)
			{
				throw new Exception("You can't resurret hero in online mode!");
			}
			
			// All is true on an empty list, so with no recorded deaths this throws the still-alive
			// exception.
			if (MyDeadUnitIds.All(i => i != heroId))
			{
				throw new Exception("The hero is still alive!");
			}
			
			MyDeadUnitIds.Remove(heroId);
			var setIndex = ClientUserDataManager.Instance.UserData.EquippedSetIndex;

			Dictionary<int, UserHeroData> frontRow, backRow;
			ClientUserDataManager.Instance.UserData.GetHeroesMapBySetIndex(
				setIndex, out frontRow, out backRow);

			bool isFrontRow = false;
			int positionIndex = 0;
			var foundHero = false;
			
			// Both rows are scanned in full. If an id appeared in both, the back-row match would
			// be the one kept, since that loop runs second.
			foreach (var kv in frontRow)
			{
				if (kv.Value.HeroId == heroId)
				{
					isFrontRow = true;
					positionIndex = kv.Key;
					foundHero = true;
				}
			}

			foreach (var kv in backRow)
			{
				if (kv.Value.HeroId == heroId)
				{
					isFrontRow = false;
					positionIndex = kv.Key;
					foundHero = true;
				}
			}

			if (foundHero == false)
			{
				throw new Exception("The hero is not in your army!");
			}
			
			var unit = ((LocalPlayer) Me).ResurrectHero(heroId);
			// The dictionary key serves directly as the index into the formation row.
			var slot = isFrontRow ? MyTeamFormation.FrontRow[positionIndex] : MyTeamFormation.BackRow[positionIndex];
			slot.AssignBattleUnit(unit);
			
			// Re-adding the unit makes MyUnits.Count count it again when GoToFightEndScreen checks
			// whether all heroes are alive.
			MyUnits.Add(unit);
			((BattleUnitTurnManager) TurnManager).AddResurrectedUnit(unit);
			FireBattleUnitResurrectedEvent(unit);
			
			return slot.CreateJumpInAction();
		}
		
		/// <summary>
		/// Tweens the camera from its current position down by GamePlayCameraFadeinDuration's
		/// paired distance setting, GamePlayCameraFadeinDistance, with ease-out. It polls a flag
		/// set by the tween's completion callback. Only after arriving does it attach
		/// GravitySensorCameraControl, whose static Enabled flag ShakeCamera toggles.
		/// </summary>
		public IEnumerator FadeinCamera(Camera camera)
		{
			bool finished = false;
			var cameraPath = new[] {
				camera.transform.position,
				camera.transform.position -
				new Vector3(0, BattleSettings.Instance.GamePlayCameraFadeinDistance,0)
			};
			
			camera.transform.position = cameraPath[0];
			
			ITweenHelper.MoveAlongPath(camera.gameObject, cameraPath, 
				iTween.EaseType.easeOutQuad, iTween.LoopType.none, 
				BattleSettings.Instance.GamePlayCameraFadeinDuration, 
				() => finished = true);
            
			while (finished == false)
			{
				yield return null;
			}
			
            var cameraControl = camera.gameObject.AddComponent<GravitySensorCameraControl>();
		}
		
		/// <summary>
		/// Builds both campaign armies, plays their jump-ins, fades the camera in, and only then
		/// schedules the turn manager start.
		/// </summary>
		private IEnumerator AssignCampaignBattleUnitsAndWaitForStart()
		{
		    CurrentWave = 1;
			var me = Instantiate(LocalPlayerPrefab.gameObject).GetComponent<LocalPlayer>();
			me.UsedFormationType = ClientUserDataManager.Instance.UserData.UsedBattleFormationType;
			
			var opponent = Instantiate(CampaignAIPlayerPrefab.gameObject).GetComponent<CampaignAIPlayer>();
			opponent.Race = CurrentFightRace;
			opponent.LevelOrder = CurrentFightLevelOrder;
			// The AI player builds its army from race, level order and wave index, so the wave
			// must be set before CreateArmy.
			opponent.WaveIndex = CurrentWave;

			Me = me;
			Opponent = opponent;
			
			// CreateArmy writes the unit list through the out parameter, replacing MyUnits. The
			// count is captured immediately afterwards.
			MyTeamFormation = me.CreateArmy(true, MyTeamFormationParent.transform, out MyUnits);
			MyUnitsCount = MyUnits.Count;
			
			EnemyTeamFormation = opponent.CreateArmy(false, EnemyTeamFormationParent.transform, out EnemyUnits);

	        // The player's jump-in is built after an empty action, and the enemy's jump-in is
	        // given the player's. Only the enemy's is awaited before the camera fade.
	        PendingAction myTeamJumpIn = MyTeamFormation.CreateJumpInAction(PendingAction.CreateEmpty());

            PendingAction enemyTeamJumpIn = EnemyTeamFormation.CreateJumpInAction(myTeamJumpIn);
            
            yield return enemyTeamJumpIn.Coroutine;
            
            yield return StartCoroutine(FadeinCamera(GamePlayMainCamera));
            
            // Runs StartTurnManager with false as its argument. It is created only after the
            // jump-ins and the camera fade have been yielded.
            PendingAction startTurnManager = PendingAction.CreateNewWithGenericArg(
                "Turn manager starts", StartTurnManager, null, false);
        }
		
		/// <summary>
		/// Called once networking is ready. It uses the same jump-in chain as campaign mode but
		/// skips the camera fade, and orders the turn manager start with WaitFor instead of
		/// yielding.
		/// </summary>
		private void AssignOnlineBattleUnitsAndWaitForStart()
		{
			var myTeamJumpIn = MyTeamFormation.CreateJumpInAction(PendingAction.CreateEmpty());
            var enemyTeamJumpIn = EnemyTeamFormation.CreateJumpInAction(myTeamJumpIn);
			
	        var startTurnManager = PendingAction.CreateNewWithGenericArg(
		        "Online Turn manager starts", StartTurnManager, null, true);
            startTurnManager.WaitFor(enemyTeamJumpIn);
		}

		/// <summary>
		/// Both branches reset TurnCount, register the units and call Proceed(true, false); only
		/// where the manager comes from differs. The other callers pass different flags:
		/// TurnManagerProceedToNextWave passes (false, true) and CheckAndHandleEndGameOrNextWave
		/// passes (false, false).
		/// </summary>
		private IEnumerator StartTurnManager(bool isOnlineMode)
		{
			if (!isOnlineMode)
			{
				TurnCount = 0;
				TurnManager = Instantiate(TurnManagerPrefab.gameObject).GetComponent<BattleUnitTurnManager>();
				TurnManager.AssignUnits();
				TurnManager.Proceed(true, false);
			}
			else
			{
				TurnCount = 0;
				TurnManager = OnlineBattleUnitTurnManager.Instance;
				TurnManager.AssignUnits();
				TurnManager.Proceed(true, false);
			}
			
			yield break;
		}

		/// <summary>
		/// Campaign only: Opponent must be a CampaignAIPlayer, or the WaveIndex assignment throws.
		/// It replaces the enemy formation with the next wave's army and chains four actions:
		/// jump-in, then dialogue, then tutorial, then the turn manager update.
		/// </summary>
		public void ProceedToNextWave()
		{
            var campaignAIPlayer = Opponent as CampaignAIPlayer;
            CurrentWave++;
            campaignAIPlayer.WaveIndex = CurrentWave;

            // Unity destroys the old formation at the end of the frame. The new one is built under
            // the same parent right away.
            Destroy(EnemyTeamFormation.gameObject);
            EnemyTeamFormation = campaignAIPlayer.CreateArmy(false, EnemyTeamFormationParent.transform, out EnemyUnits);

            PendingAction createEnemyTeamJumpIn = EnemyTeamFormation.CreateJumpInAction();

            PendingAction showPreWaveDialogue = PendingAction.CreateNew("Show dialogue before wave", 
                ShowDialogueBeforeWave);
            showPreWaveDialogue.WaitFor(createEnemyTeamJumpIn);

            PendingAction showTutorialsBeforeWave = PendingAction.CreateNew("Show tutorials before wave",
                ShowTutorialBeforeWave);
            showTutorialsBeforeWave.WaitFor(showPreWaveDialogue);

            PendingAction resetTurnManager = PendingAction.CreateNew(
               "Proceed to next wave", TurnManagerProceedToNextWave);
            resetTurnManager.WaitFor(showTutorialsBeforeWave);
        }

        /// <summary>
        /// Plays the wave's dialogue only when the race and level being fought equal the race and
        /// level stored as the user's campaign position; otherwise it finishes at once. When a
        /// dialogue plays, it waits for the dialogue manager's finished callback.
        /// </summary>
        public IEnumerator ShowDialogueBeforeWave()
        {
            bool dialogueFinished = false;

            UserCampaignData campaignData = ClientUserDataManager.Instance.UserData.Campaign;
            if (campaignData.Race == CurrentFightRace &&
				campaignData.LevelOrder == CurrentFightLevelOrder)
            {
                DialogueManager.Instance.DialogueFinishedHandler +=
                    delegate { dialogueFinished = true; };

                DialogueManager.Instance.BeginDialogue(DialogueManager.GetDialogueName(
                    CurrentFightRace, CurrentFightLevelOrder,
                    DialogueManager.GetDialogueTypeFromWaveIndex(CurrentWave)));
            }
            else
            {
                dialogueFinished = true;
            }

            while (dialogueFinished == false)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Picks at most one tutorial from the wave number and the level order of the default race.
        /// It shows that tutorial only if it has not been viewed, and waits for it to finish. For
        /// example, wave 2 of level 3, not yet viewed, shows the long-press tutorial.
        /// </summary>
        public IEnumerator ShowTutorialBeforeWave()
        {
            if (CurrentWave == 1)
            {
                if (CurrentFightRace == default(GlobalCommon.CampaignRace) &&
				    CurrentFightLevelOrder == 1 &&
                    TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.Tutorial_1_1) == false)
                {
                    yield return TutorialManager.Instance.DisplayTutorial(
                        TutorialManager.TutorialType.Tutorial_1_1).Coroutine;
                }
			    else if (CurrentFightRace == default(GlobalCommon.CampaignRace) &&
                         CurrentFightLevelOrder == 2 &&
                         TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.Tutorial_1_2) == false)
			    {
				    yield return TutorialManager.Instance.DisplayTutorial(
					    TutorialManager.TutorialType.Tutorial_1_2).Coroutine;
			    }
			    else if (CurrentFightRace == default(GlobalCommon.CampaignRace) &&
			             CurrentFightLevelOrder == 3 &&
			             TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.Tutorial_1_3) == false)
			    {
				    yield return TutorialManager.Instance.DisplayTutorial(
					    TutorialManager.TutorialType.Tutorial_1_3).Coroutine;
			    }
			    else if (CurrentFightRace == default(GlobalCommon.CampaignRace) &&
			             CurrentFightLevelOrder == 4 &&
			             TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.Tutorial_1_4) == false)
			    {
				    yield return TutorialManager.Instance.DisplayTutorial(
					    TutorialManager.TutorialType.Tutorial_1_4).Coroutine;
			    }
			    else if (CurrentFightRace == default(GlobalCommon.CampaignRace) &&
			             CurrentFightLevelOrder == 7 &&
			             TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.Tutorial_1_7_ElementShard) == false)
			    {
				    yield return TutorialManager.Instance.DisplayTutorial(
					    TutorialManager.TutorialType.Tutorial_1_7_ElementShard).Coroutine;
			    }
		    }
		    else if (CurrentWave == 2)
		    {
			    if (CurrentFightRace == default(GlobalCommon.CampaignRace) &&
			        CurrentFightLevelOrder == 3 &&
			        TutorialManager.Instance.TutorialViewed(
				        TutorialManager.TutorialType.TutorialLongPressOnHeroCard) == false)
			    {
				    yield return TutorialManager.Instance.DisplayTutorial(
					    TutorialManager.TutorialType.TutorialLongPressOnHeroCard).Coroutine;
			    }
		    }
	    }

        /// <summary>
        /// Re-registers units so the turn manager sees the new wave, then seeds each AI unit's
        /// ActionProgress randomly below the highest player progress. With players at 0.3 and 0.7,
        /// enemies get values between 0 and 0.7. Max throws on an empty sequence, so at least one
        /// non-AI unit must exist.
        /// </summary>
        private IEnumerator TurnManagerProceedToNextWave()
        {
            TurnManager.AssignUnits();
            float maxProgressValue = TurnManager.GetUnits()
                .Where(u => !(u.IsAI)).Max(u => u.ActionProgress) ;
            // If every player unit is at 0, each player unit and the maximum are raised by 1.
            // Enemies then draw from 0 to 1 rather than from an empty range.
            if (maxProgressValue == 0)
            {
                foreach (BattleUnit unit in TurnManager.GetUnits().Where(u => !(u.IsAI)))
                {
                    unit.ActionProgress += 1;
                }
                maxProgressValue += 1;
            }
            foreach (BattleUnit unit in TurnManager.GetUnits())
            {
                if (unit.IsAI)
                {
                    unit.ActionProgress = global::Common.Assets.Scripts.Common.Random.NextFloat(0, maxProgressValue);
                }
            }
            TurnManager.Proceed(false, true);
            if (OnProceedToNextWave != null)
            {
                OnProceedToNextWave(CurrentFightRace, CurrentFightLevelOrder, CurrentWave);
            }
            yield break;
        }

        public void FireBurstingGemEvent(Gem gem)
		{
			if (BurstingGem != null)
			{
				BurstingGem(gem);
			}
		}
		
		/// <summary>
		/// TurnCount rises before the handlers run, so each handler sees the count including this
		/// turn.
		/// </summary>
		public void FireTurnStartedEvent(IBattleUnitTurn turn, bool isFirstTurn, bool isNewWave)
		{
			TurnCount++;
			if (TurnStarted != null)
			{
				TurnStarted(turn, isFirstTurn, isNewWave);
			}
		}

		public void FireBattleFormationBuffActivatedEvent(
			bool isLocalPlayer, BattleFormationBuff.BattleFormationType formationType, int buffLevel)
		{
			if (BattleFormationBuffActivated != null)
			{
				BattleFormationBuffActivated(isLocalPlayer, formationType, buffLevel);
			}
		}

		public void FirePlayerComboCountAccumulatedEvent(
			bool isLocalPlayer, bool buffPhaseGoUp, int buffPhase, int comboCountInCurrentLevel)
		{
			if (PlayerComboCountAccumulated != null)
			{
				PlayerComboCountAccumulated(
					isLocalPlayer, buffPhaseGoUp, buffPhase, comboCountInCurrentLevel);
			}
		}

		/// <summary>
		/// Returns true when the battle or the current wave ended, and false after passing play to
		/// the next turn. Own units are checked first, so if both sides are empty the result is a
		/// defeat. Clearing CurrentTurn stops the ended turn from continuing.
		/// </summary>
		public bool CheckAndHandleEndGameOrNextWave()
		{
			if (MyUnits.Any() == false)
			{
				TurnManager.CurrentTurn = null;

				if (IsOnlineMode)
				{
					// Online, the result is only reported to the network with winner and loser net
					// ids; nothing is shown locally here.
					MyNetworkManager.Instance.client.Send((short)MyNetworkMsgs.MyMsgType.OnlineBattleEnd, 
                        new MyNetworkMsgs.MsgOnlineBattleEnd
                        {
                            WinnerPlayerNetId = RemotePlayer.netId,
                            LoserPlayerNetId = LocalPlayer.netId
                        });
				}
				else
				{
					WonPreviousFight = false;
					StartCoroutine(ScreenStack.Instance.PushScreenNew<InGameHUD.DefeatPopup>(
						"DefeatPopup/Screen", null, ScreenFade.FadeinTypes.Transparency, true));

					// for battle with element shard, the current campaign level won't be changed at this point so
					// we check whether the level we fight is latest
					bool newCampaignLevelUnlocked = CurrentFightRace >= GlobalCommon.CampaignRace.DailyMonday ||
					                                ClientUserDataManager.Instance.UserData.Campaign.Race == CurrentFightRace &&
					                                ClientUserDataManager.Instance.UserData.Campaign.LevelOrder ==
					                                CurrentFightLevelOrder;
					AnalyticsEventHelper.LevelFail(CurrentFightRace, CurrentFightLevelOrder, newCampaignLevelUnlocked);
					
					MusicTrackPlayer.Instance.FadeoutAll(1f);
					MusicTrackPlayer.Instance.FadeinMusic(MusicTrackPlayer.MusicGroup.GamePlay, "Defeat", 1f);
				}

				return true;
			}
			
			if (EnemyUnits.Any() == false)
			{
				TurnManager.CurrentTurn = null;

				if (IsOnlineMode)
				{
					MyNetworkManager.Instance.client.Send((short)MyNetworkMsgs.MyMsgType.OnlineBattleEnd, 
						new MyNetworkMsgs.MsgOnlineBattleEnd
						{
							WinnerPlayerNetId = LocalPlayer.netId,
							LoserPlayerNetId = RemotePlayer.netId
						});
				}
				else
				{
                    int waveCount = GamePlayConfigManager.Instance.GetWaveCount(CurrentFightRace, CurrentFightLevelOrder);
                    // With 3 waves, clearing waves 1 and 2 moves on and clearing wave 3 wins. The
                    // music check switches tracks when wave 2 is cleared, just before the last
                    // wave.
                    if (Instance.CurrentWave >= waveCount)
                    {
                        WonPreviousFight = true;
                        GoToFightEndScreen();
                    }
                    else
                    {
						// Changing music to last wave music if this is the first wave (or should have the same effect for other waves though this wouldn't happen yet)
						if (waveCount > 1 && Instance.CurrentWave == waveCount - 1)
						{
							MusicTrackPlayer.Instance.FadeoutAll(1f);
							MusicTrackPlayer.Instance.FadeinMusic(
								MusicTrackPlayer.MusicGroup.GamePlay, "Battle Theme 1", 1, true);
						}
						
                        ProceedToNextWave();
                    }
				}

				return true;
			}
			
			if (IsOnlineMode)
			{
				// only server can update turn
				if(((OnlineBattleUnitTurn) TurnManager.CurrentTurn).isServer)
					TurnManager.Proceed(false, false);
				// Else not server, send curned turn end msg
				else
					LocalPlayer.CallCmdTurnManagerProceed(false);
			}
			else
			{
				TurnManager.Proceed(false, false);
			}

			return false;
		}
		
		/// <summary>
		/// Starts the scene change to the title scene through the loading scene, unloading GamePlay
		/// and InGameHUD and adding Menu. It then uploads the last game's stats with no response
		/// callback.
		/// </summary>
		private void QuitGamePlayAfterLose()
		{
			var loadScene = "TitleScene";
			var loadingScene = "LoadingScene";
			var origSceneList = new List<string> {"GamePlay", "InGameHUD"};
			var addList = new List<string> { "Menu" };
			LevelTransition.LoadLevel(loadScene, loadingScene, origSceneList, addList, 3000, true);
			var userData = ClientUserDataManager.Instance.UserData;
			var request = new UploadUserGamePlayStatsMessage(new UploadUserGamePlayStatsMessage.RequestData
			{
				UserId = userData.UserId,
				LastGameStats = PlayerStatsManager.Instance.LastGameStats
			});
			HttpMessageManager.SendHttpMessage(request, null);
		}

		private void GoToFightEndScreen()
		{
            // Both static flags must be set before the popup is pushed, since the popup reads
            // them. The health check only counts when every hero is alive.
            InGameHUD.VictoryPopup.AllHeroAlive = MyUnits.Count == MyUnitsCount;
            InGameHUD.VictoryPopup.AllHero50PlusPercentHpLeft = InGameHUD.VictoryPopup.AllHeroAlive
                && MyUnits.MyAll(u => u.CurrentHealth >= u.Health / 2);

            StartCoroutine(ScreenStack.Instance.PushScreenNew<InGameHUD.VictoryPopup>(
	            "VictoryPopup/Screen", null, ScreenFade.FadeinTypes.Transparency, true));
		}

		public void FireTurnEndedEvent(IBattleUnitTurn turn)
		{
			if (TurnEnded != null)
			{
				TurnEnded(turn);
			}
		}

		public void FireTurnVisualStartedEvent(IBattleUnitTurn turn)
		{
			UnityEngine.Debug.LogWarning("[Turn] Turn visual start event called");
			if (TurnVisualStarted != null)
			{
				TurnVisualStarted(turn);
			}
		}
		
		public void FireUnitGetsHitEvent(BattleUnit unit, GlobalCommon.GemElement element)
		{
			if (UnitGetsHit != null)
			{
				UnitGetsHit(unit, element);
			}
		}
		
		/// <summary>
		/// Only local, non-AI deaths are recorded for resurrection. The target highlight is cleared
		/// before OnUnitDie subscribers run.
		/// </summary>
		public void FireUnitDieEvent(BattleUnit unit)
		{
			if (unit.IsLocalPlayer && unit.IsAI == false)
			{
                MyDeadUnitIds.Add(unit.Id);
            }
			
			Instance.FireUnitSetAsTarget(unit, false);
			if (OnUnitDie != null)
			{
				OnUnitDie(unit);
			}
		}

		public void FireBattleUnitResurrectedEvent(BattleUnit unit)
		{
			if (UnitResurrected != null)
			{
				UnitResurrected(unit);
			}
		}
		
		public void FireAllMyUnitsDeadEvent()
		{
			if (AllMyUnitsDead != null)
			{
				AllMyUnitsDead();
			}
		}
		
		public void FireAllEnemyUnitsThisWaveDeadEvent()
		{
			if (AllEnemyUnitsThisWaveDead != null)
			{
				AllEnemyUnitsThisWaveDead();
			}
		}
		
		public void FireUnitSpeedChangedEvent(BattleUnit unit)
		{
			if (UnitSpeedChanged != null)
			{
				UnitSpeedChanged(unit);
			}
		}
		
		public void FireBattleAbilityEnergyChanged(BattleAbility ability, int newValue)
		{
			if (BattleAbilityEnergyChanged != null)
			{
				BattleAbilityEnergyChanged(ability, newValue);
			}
		}
		
		public void FireUnitHealthChanged(BattleUnit unit, GlobalCommon.GemElement element, 
			HeroCard.HealthChangeDetails healthChangeDetails, bool canDelayDisplay)
		{
			if (UnitHealthChanged != null)
			{
				UnitHealthChanged(unit, element, healthChangeDetails, canDelayDisplay);
			}	
		}
		
		public void FireUnitSetAsTarget(BattleUnit unit, bool isTarget)
		{
			if (UnitSetAsTarget != null)
			{
				UnitSetAsTarget(unit, isTarget);
			}
		}
		
		public void FireGemBoardShuffle()
		{
            if (GemBoardShuffle != null)
			{
				GemBoardShuffle();
			}
		}
		
		/// <summary>
		/// ComboCount counts calls with a non-zero value, not combo size. The sequence 1, 2, 3, 0
		/// adds 3.
		/// </summary>
		public void FireComboCountChanged(GemLocation gemLocation, int newComboCount)
		{
			if (newComboCount != 0)
			{
				PlayerStatsManager.Instance.LastGameStats.ComboCount++;
            }
			
			if (ComboCountChanged != null)
			{
				ComboCountChanged(gemLocation, newComboCount);
			}
		}
		
		/// <summary>
		/// The cascade number is ignored; each call adds exactly one.
		/// </summary>
		public void FireCascadeCountChanged(int newCascadeCount)
		{
			PlayerStatsManager.Instance.LastGameStats.CascadeCount++;
        }
		
		public void FireOnlineModeClientDisconnected(bool isLocal)
		{
			if (OnlineModeClientDisconnected != null)
			{
				OnlineModeClientDisconnected(isLocal);
			}
		}

		public void FireTurnTimerCountDown(bool isLocalTurn, int value)
		{
			if(TurnTimerCountDown != null)
				TurnTimerCountDown(isLocalTurn, value);
		}
		
		/// <summary>
		/// Attributes the damage to the unit of the current turn, so TurnManager.CurrentTurn must
		/// be set when this fires.
		/// </summary>
		public void FireDamageAccumulatedEvent(int cascadeNumber, BurstResults burstResults)
		{
			if (DamageAccumulated != null)
			{
				DamageAccumulated(TurnManager.CurrentTurn.Unit, cascadeNumber, burstResults);
			}
		}

		public void FireTargetSelectionFinished(BattleUnit target)
		{
			if (TargetSelected != null)
			{
				TargetSelected(target);	
			}
		}

		public void FireTargetSelectionStarted()
		{
			if (TargetSelectionStarted != null)
			{
				TargetSelectionStarted();
			}
		}
		
		public void FireUserUsedBattleAbilityEvent()
		{
			if (LocalUserUsedBattleAbility != null)
			{
				LocalUserUsedBattleAbility();
			}
		}

		public void FireInvalidMeleeTargetClicked(bool isFriendUnit)
		{
			if (InvalidMeleeTargetClicked != null)
			{
				InvalidMeleeTargetClicked(isFriendUnit);
			}
		}

		public void FireElementShardCapturedEvent(GlobalCommon.GemElement element, int column, int row)
		{
			if (ElementShardCaptured != null)
			{
				ElementShardCaptured(element, column, row);
			}				
		}
		
		/// <summary>
		/// A critical shake uses four times the default amount for twice the default duration.
		/// </summary>
		public PendingAction ShakeCamera(bool isCritical = false)
		{
			return isCritical
				? ShakeCamera(
					BattleSettings.Instance.DefaultCameraShakeAmount * 4,
					BattleSettings.Instance.DefaultCameraShakeDuration * 2)
				
				: ShakeCamera(
					BattleSettings.Instance.DefaultCameraShakeAmount,
					BattleSettings.Instance.DefaultCameraShakeDuration);
		}

		/// <summary>
		/// Returns null below ComboCameraShakeMinCount, so callers must handle null. Between the
		/// min and max counts the amount is linear. With counts 3 to 7, amounts 0.1 to 0.5 and a
		/// combo of 5, the factor is 0.5 and the amount 0.3.
		/// </summary>
		public PendingAction ShakeCamera(int totalComboCount)
		{
			if (totalComboCount < BattleSettings.Instance.ComboCameraShakeMinCount)
			{
				return null;
			}

			float shakeAmount;
			if (totalComboCount >= BattleSettings.Instance.ComboCameraShakeMaxCount)
			{
				shakeAmount = BattleSettings.Instance.ComboCameraShakeMaxAmount;
			}
			else
			{
				// Casting to float before the division avoids integer division, which would round
				// every factor below 1 down to 0.
				var factor = (float) (totalComboCount - BattleSettings.Instance.ComboCameraShakeMinCount) / 
					(BattleSettings.Instance.ComboCameraShakeMaxCount - 
					 BattleSettings.Instance.ComboCameraShakeMinCount);

				shakeAmount = BattleSettings.Instance.ComboCameraShakeMinAmount + factor *
					(BattleSettings.Instance.ComboCameraShakeMaxAmount - 
					 BattleSettings.Instance.ComboCameraShakeMinAmount);
			}

			return ShakeCamera(shakeAmount, BattleSettings.Instance.DefaultCameraShakeDuration);
		}
		
		private PendingAction ShakeCamera(float shakeAmount, float duration)
		{
			// Must deactivate this before shake because both scripts change the camera world position
			GravitySensorCameraControl.Enabled = false;
			
			// The completion callback turns the gravity camera control back on once the shake
			// ends.
			var shakeAction = PendingAction.CreateNew<ShakeGameObject>("Shaking camera",
				pendingAction => GravitySensorCameraControl.Enabled = true);
			shakeAction.AddTarget(GamePlayMainCamera.gameObject);
			shakeAction.ShakeAmount = shakeAmount;
			shakeAction.Duration = duration;

			return shakeAction;
		}
		
		/// <summary>
		/// A unit must belong to exactly one formation. Being in both or in neither throws.
		/// </summary>
		public BattleFormation GetOpponentTeamFormation(BattleUnit unit)
		{
			if (MyTeamFormation.HasUnit(unit) && EnemyTeamFormation.HasUnit(unit))
			{
				throw new UnityException("How can the unit be on both team??");
			}
			
			if (MyTeamFormation.HasUnit(unit))
			{
				return EnemyTeamFormation;
			}
			
			if (EnemyTeamFormation.HasUnit(unit))
			{
				return MyTeamFormation;
			}

			throw new UnityException("The unit should be on either team!");
		}
		
		public BattleFormation GetFriendTeamFormation(BattleUnit unit)
		{
			if (MyTeamFormation.HasUnit(unit) && EnemyTeamFormation.HasUnit(unit))
			{
				throw new UnityException("How can the unit be on both team??");
			}
			
			if (MyTeamFormation.HasUnit(unit))
			{
				return MyTeamFormation;
			}
			
			if (EnemyTeamFormation.HasUnit(unit))
			{
				return EnemyTeamFormation;
			}

			throw new UnityException("The unit should be on either team!");
		}
		
		/// <summary>
		/// A target is valid only if it is alive and on the attacker's opposing side. It must also
		/// be in reach: anywhere for ranged attackers, the front row for melee, or the back row
		/// once the front row is empty. Finally, no other living front-row unit may have taunt
		/// unless the target has taunt too. For example, with A (taunt) and B in front, B is
		/// rejected and A is accepted.
		/// </summary>
		public bool IsValidAttackTarget(BattleUnit attacker, BattleUnit target, bool canRangeAttack)
		{
			if (target.Alive == false)
			{
				return false;
			}
            
			var opponentTeamFormation = GetOpponentTeamFormation(attacker);
			
			if (opponentTeamFormation.HasUnit(target) == false)
			{
				return false;
			}
			
			List<BattleUnit> targetableUnits;
			
			if (canRangeAttack)
			{
				targetableUnits = opponentTeamFormation.GetBattleUnits().ToList();
			}
			else if (opponentTeamFormation.GetBattleUnitsInFrontRow().MyCount() > 0)
			{
				targetableUnits = opponentTeamFormation.GetBattleUnitsInFrontRow().MyToList();
			}
			else
			{
				targetableUnits = opponentTeamFormation.GetBattleUnitsInBackRow().MyToList();
			}
			
			if (targetableUnits.MyAny(t => t == target) == false)
			{
				return false;
			}
			
			// Taunt counts whether it comes from a passive ability of type Taunt or from a
			// TauntBuff.
			var targetHasNoTauntPassiveOrBuff =
				((IEnumerable) target.Abilities).OfType<PassiveAbility>()
				.MyAll(
					pa => pa.GetType() != typeof(Taunt))
				&& target.GetAllBuffs().All(b => !(b is TauntBuff));
			
			var otherUnitsInFrontRow = opponentTeamFormation.GetBattleUnitsInFrontRow().MyAny(
				bu => bu != target && bu.Alive &&
				      ((IEnumerable) bu.Abilities).OfType<PassiveAbility>().MyAny(
					      pa => pa.GetType() == typeof(Taunt)));
			
			var otherUnitsInFrontRowWithTaunt = opponentTeamFormation.GetBattleUnitsInFrontRow().MyAny(
				bu => bu != target && bu.Alive &&
				      bu.GetAllBuffs().Any(b => b is TauntBuff));
			
			if (targetHasNoTauntPassiveOrBuff && 
				(otherUnitsInFrontRow || otherUnitsInFrontRowWithTaunt))
			{
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// The returned action runs DoSelectTarget with both arguments and finishes only after the
		/// target is chosen and a battle ability is used.
		/// </summary>
		public PendingAction WaitForSelectingTarget(List<long> availableUnitIds, 
			Action<BattleUnit> onTargetSelected)
		{
			return PendingAction.CreateNewWithGenericArg("Selecting ability target", 
				DoSelectTarget, null, availableUnitIds, onTargetSelected);
		}

		/// <summary>
		/// Fades in the black overlay, marks the candidates, waits for TargetSelected, then fades
		/// out and waits for LocalUserUsedBattleAbility. It finishes by waiting until each
		/// candidate still known to the turn manager has left selection mode.
		/// </summary>
		private IEnumerator DoSelectTarget(List<long> availableUnitIds, 
			Action<BattleUnit> onTargetSelected)
		{
			bool blackOverlayOn = false;
			SwitchInGameBlackOverlay(true, false, () => blackOverlayOn = true);
			FireTargetSelectionStarted();

			availableUnitIds.ForEach(id =>
			{
				TurnManager.GetBattleUnit(id).SetIsInTargetSelectionStatus(true);
			});

			// Selection listening begins only after the overlay has fully faded in.
			while (blackOverlayOn == false)
			{
				yield return null;
			}

			BattleUnit targetUnit = null;
			bool targetSelected = false;
			bool abilityUsed = false;

			Instance.TargetSelected += target =>
			{
				targetUnit = target;
				targetSelected = true;
			};
			
			while (targetSelected == false)
			{
				yield return null;
			}
			
			if (onTargetSelected != null)
			{
				onTargetSelected(targetUnit);
			}
			
			SwitchInGameBlackOverlay(false, false);

			availableUnitIds.ForEach(id =>
			{
				TurnManager.GetBattleUnit(id).GetComponent<HeroCard>().TargetSelectionFinished();
			});
			
			Instance.LocalUserUsedBattleAbility += () => abilityUsed = true;
			
			while (abilityUsed == false)
			{
				yield return null;
			}

			var wait = PendingAction.CreateEmpty();
			foreach (var id in availableUnitIds)
			{
				// Candidates the turn manager no longer has are skipped, because GetBattleUnit is
				// only called for ids that HasUnit confirms.
				if (TurnManager.HasUnit(id) == false)
				{
					continue;
				}
				
				wait.WaitFor(TurnManager.GetBattleUnit(id).SetIsInTargetSelectionStatus(false));
			}
			
			yield return wait.Coroutine;
		}

		/// <summary>
		/// Level 0 gives each unit of the team the formation's buff at its first phase; each later
		/// level moves the buff to that phase, and levels past 3 keep the phase 3 bonus. A formation
		/// with no buff (NoFormation) gives nothing.
		/// </summary>
		public void ActivateBattleFormationBuff(
			bool isLocalPlayer, BattleFormationBuff.BattleFormationType formationType, int buffLevel = 0)
		{
			// Resolves the buff class for the formation. A null result means the formation has no
			// buff, and nothing happens, not even the event.
			var buffType = BattleFormationBuff.FindBattleFormationBuffType(formationType);
			if (buffType == null)
			{
				return;
			}

			foreach (var unit in isLocalPlayer ? MyUnits : EnemyUnits)
			{
				// Reuses a unit's existing formation buff, so repeated activations change its
				// level instead of stacking copies.
				var buff = unit.GetAllBuffs().OfType<BattleFormationBuff>().FirstOrDefault();
				if (buff == null)
				{
					// Invokes the generic AddUnitBuff with the resolved buff type through
					// reflection, passing a single null argument.
					buff = (BattleFormationBuff)typeof(BattleUnit).GetMethod("AddUnitBuff").MakeGenericMethod(buffType)
						.Invoke(unit, new object[] { null });
					buff.Apply(0);
					buff.OnAdded();
				}
				// Level 0 only ensures the buff exists; a unit that already had it is left
				// unchanged. The activated event still fires.
				if (buffLevel > 0)
				{
					buff.Apply(Mathf.Min(buffLevel, 3));
				}
			}

			FireBattleFormationBuffActivatedEvent(isLocalPlayer, formationType, buffLevel);
		}

		/// <summary>
		/// When instant, the alpha is set directly and onComplete runs synchronously. Otherwise the
		/// overlay fades linearly: 0.4 seconds to black, 0.1 seconds back, and onComplete runs when
		/// the tween ends.
		/// </summary>
		public void SwitchInGameBlackOverlay(bool on, bool instant, Action onComplete = null)
		{
			if (instant)
			{
				InGameBlackOverlayParent.GetComponent<CanvasGroup>().alpha = on ? 1 : 0;
				if (onComplete != null)
				{
					onComplete();
				}
				return;
			}
			
			ITweenHelper.ValueTo(InGameBlackOverlayParent, on ? 0 : 1, on ? 1 : 0,
				on ? 0.4f : 0.1f, iTween.LoopType.none, iTween.EaseType.linear,
				value => { InGameBlackOverlayParent.GetComponent<CanvasGroup>().alpha = value; }, onComplete);
		}

		/// <summary>
		/// Stops and forgets any running gem board overlay fade.
		/// </summary>
		public void SwitchGemBoardBlackOverlay(bool on, bool instant)
		{
			if (_gemBoardOverlayFadeAnimation != null)
			{
				_gemBoardOverlayFadeAnimation.Stop();
				_gemBoardOverlayFadeAnimation = null;
			}
		}
	}
}
