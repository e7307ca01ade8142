/*
 * Keeps the online battle's turn order in step across networked clients. The server's AssignUnits
 * and Proceed calls are relayed as client RPCs, so each client rebuilds its unit lists and id map
 * from GamePlayContext and advances action progress itself. The client that owns the next acting
 * unit then asks the server, through its local player, to create that unit's turn. Start
 * subscribes to the context's gem, death and disconnect events and registers this object as the
 * turn manager. A unit's death removes it from every list and from the map, so a later
 * GetBattleUnit for that id throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.GamePlay.Abilities;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.Network;
using SellaRo.Assets.Scripts.Common;
using Common.Assets.Scripts.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using Scripts.Client.GamePlay.Battle.BattleFormation;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.Networking;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Battle {
	public class OnlineBattleUnitTurnManager : NetworkBehaviour, IBattleUnitTurnManager {
		public OnlineBattleUnitTurnManager() {
			
		}

		public static OnlineBattleUnitTurnManager Instance { get; private set; }

		void Awake() {
			// Each new instance overwrites the static Instance.
			Instance = this;
		}

		// Use this for initialization
		void Start () {
			GamePlayContext.Instance.BurstingGem += OnBurstingGem;
			GamePlayContext.Instance.BattleAbilityEnergyChanged += OnBattleAbilityEnergyChanged;
			GamePlayContext.Instance.OnUnitDie += OnBattleUnitDie;
			GamePlayContext.Instance.OnlineModeClientDisconnected += OnOnlineModeClientDisconnected;
			GamePlayContext.Instance.TurnManager = this;

			// Announces the turn manager's creation and whether this object runs on the server.
			MyNetworkManager.Instance.client.Send((short)MyNetworkMsgs.MyMsgType.PlayerCreatedTurnManager, new MyNetworkMsgs.MsgPlayerCreatedTurnManager {IsOnServer = isServer});
		}

		public IBattleUnitTurn CurrentTurn { get; set; }

		public void AssignUnits() {
			// Only the server starts assignment; a client's call returns without effect and the
			// client gets the work through RpcAssignUnits.
			if (!isServer) {
				return;
			}
			Debug.LogWarning("Online Battle Unit Turn Manager Assign Units");
			RpcAssignUnits();
		}

		[ClientRpc]
		void RpcAssignUnits() {
			// Clearing first lets a repeat assignment start fresh, while Dictionary.Add below
			// still throws if an id appears twice across both teams.
			_units.Clear();
			_unitsMap.Clear();
			_myUnits.Clear();
			_enemyUnits.Clear();

			List<BattleUnit> myUnits = GamePlayContext.Instance.MyUnits;
			List<BattleUnit> enemyUnits = GamePlayContext.Instance.EnemyUnits;
			_units.AddRange(myUnits);
			_units.AddRange(enemyUnits);
			foreach (BattleUnit unit in myUnits) {
				InGameDebugManager.Instance.Append("Add my unit " + unit.Id + " to unit map");
				_unitsMap.Add(unit.Id, unit);
			}
			foreach (BattleUnit unit in enemyUnits) {
				InGameDebugManager.Instance.Append("Add enemy unit " + unit.Id + " to unit map");
				_unitsMap.Add(unit.Id, unit);
			}

			_myUnits.AddRange(myUnits);
			_enemyUnits.AddRange(enemyUnits);
		}

		public BattleUnit GetBattleUnit(long unitId) {
			if (!_unitsMap.ContainsKey(unitId)) {
				throw new UnityException("Couldn't find the battle unit with the id = " + unitId);
			}
			return _unitsMap[unitId];
		}

		public bool HasUnit(long unitId) {
			return _unitsMap.ContainsKey(unitId);
		}

		private readonly List<BattleUnit> _units = new List<BattleUnit>();
		private readonly Dictionary<long, BattleUnit> _unitsMap = new Dictionary<long, BattleUnit>();
		private readonly List<BattleUnit> _myUnits = new List<BattleUnit>();
		private readonly List<BattleUnit> _enemyUnits = new List<BattleUnit>();

		public void Proceed(bool firstTurn, bool newWave) {
			if (!isServer) {
				return;
			}
			Debug.LogWarning("Online Battle Unit Turn Manager proceed " + firstTurn);
			RpcProceed(firstTurn);
		}

		[ClientRpc]
		void RpcProceed(bool isFirstTurn) {
			if (isFirstTurn) {
				// Initializing in id order makes every client run the same sequence of calls.
				foreach (BattleUnit unit in _units.OrderBy(u => u.Id)) {
					unit.InitializeActionProgress();
				}
			}
			Debug.LogWarning(string.Format("There are {0} units in the units array", _units.Count));
			Debug.LogWarning(string.Format("There are {0} units in the units map", _unitsMap.Count));
			// Indexing the first element assumes at least one unit remains in the list.
			Debug.LogWarning("Before sorting, the first unit is " + _units[0].Name);
			_units.Sort(BattleUnitTurnManager.CompareActionProgress);
			Debug.LogWarning("After sorting, the first unit is " + _units[0].Name);
			BattleUnit actionUnit = _units.MyFirst(u => u.Alive);
			
			Debug.LogWarning("Action unit is " + actionUnit.Name);
			// An actor already past the maximum acts again and keeps only the overflow, and no
			// other unit advances. Otherwise time is skipped until the actor reaches the maximum.
			// Say the maximum is 100 and the actor has 70 at speed 10: that takes 3 units of time,
			// so a living unit at speed 20 gains 60. The actor then resets to 0.
			if (actionUnit.ActionProgress > BattleUnit.MaxActionProgress) {
				actionUnit.ActionProgress -= BattleUnit.MaxActionProgress;
			} else {
				float actionProgressLeft = BattleUnit.MaxActionProgress - actionUnit.ActionProgress;
				float progressCostTime = actionProgressLeft / actionUnit.FinalSpeed;
				foreach (BattleUnit unit in _units.MyWhere(u => u.Alive)) {
					unit.ActionProgress += progressCostTime * unit.FinalSpeed;
				}
				actionUnit.ActionProgress = 0;
			}

			// Only the client owning the actor sends the command, passing its local player's netId
			// so the server knows who asked.
			if (actionUnit.IsLocalPlayer) {
				GamePlayContext.Instance.LocalPlayer.CallCmdCreateBattleUnitTurn(actionUnit.Id, GamePlayContext.Instance.LocalPlayer.GetComponent<NetworkIdentity>().netId, isFirstTurn);
			}
		}

		public IEnumerable<BattleUnit> GetUnits() {
			// Lazily filtered, so the result reflects the list when it is enumerated and excludes
			// dead units.
			return _units.Where(u => u.Alive);
		}

		private void OnBurstingGem(Gem gem) {
			// Relies on CurrentTurn being set. The bursting unit reacts first, then its own
			// OnBurstingGem passives fire, then the OnAllyHeroBurstingGem passives of its living
			// teammates, not including itself.
			CurrentTurn.Unit.OnBurstingGem(gem);

			foreach (PassiveAbility passiveAbility in CurrentTurn.Unit.Abilities.OfType<PassiveAbility>().MyWhere(pa => pa.TriggerType == PassiveAbility.AbilityTriggerType.OnBurstingGem)) {
				passiveAbility.Use(new OnHeroBurstingGemArgs(gem));
			}


			// Turn OnAllyHeroBurstingGem passives on
			BattleFormation ourFormation = GamePlayContext.Instance.GetFriendTeamFormation(CurrentTurn.Unit);
			foreach (BattleUnit unit in ourFormation.GetBattleUnits().MyWhere(bu => bu != CurrentTurn.Unit && bu.Alive)) {
				foreach (PassiveAbility passiveAbility in unit.Abilities.OfType<PassiveAbility>().MyWhere(pa => pa.TriggerType == PassiveAbility.AbilityTriggerType.OnAllyHeroBurstingGem)) {
					passiveAbility.Use(new OnHeroBurstingGemArgs(gem));
				}
			}
		}

		private void OnBattleAbilityEnergyChanged(BattleAbility ability, int newValue) {
			
		}

		private void OnBattleUnitDie(BattleUnit unit) {
			// The map entry is removed only when the unit was in _units.
			if (_units.Contains(unit)) {
				_units.Remove(unit);
				_unitsMap.Remove(unit.Id);
			}

			if (_myUnits.Contains(unit)) {
				_myUnits.Remove(unit);
			}

			if (_enemyUnits.Contains(unit)) {
				_enemyUnits.Remove(unit);
			}
		}

		void OnOnlineModeClientDisconnected(bool isLocal) {
			// Ends any running turn before showing the blocking popup, whose Exit button stops the
			// host, resets the network manager and loads the title scene.
			if (CurrentTurn != null) {
				CurrentTurn.ForceDestroyTurn();
			}
			
			ScreenStack.Instance.PopupNoCloseButton(string.Format("{0} is disconnected!", isLocal ? "The local client" : "The remote client"), "Exit", () => {
													MyNetworkManager.Instance.StopHost();
													MyNetworkManager.Instance.Reset();
													LevelTransition.LoadLevel("TitleScene", "LoadingScene", new List<string>(), new List<string>(), 3000, true);
												});
		}

		public void UnregisterDisconnectedHandler() {
			// Only the disconnect handler is removed; the other subscriptions made in Start
			// remain.
			GamePlayContext.Instance.OnlineModeClientDisconnected -= OnOnlineModeClientDisconnected;
		}
	}
}
