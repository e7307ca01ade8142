/*
 * Runs one battle unit's turn in a networked match built on Unity's UNet high-level API, keeping
 * the owning client and the other client in step. Start finds the unit from the synced UnitId,
 * attaches an OnlinePlayerController, marks itself the current turn, shows a countdown clock and
 * queues DoStart as a pending action. The client holding authority sends its actions (ability use,
 * target choice, combo count, gem bursts, passive triggers, timer ticks) as Commands; the server
 * echoes each one back to every client as a ClientRpc, and some Rpcs return early on the authority
 * side because it already applied the change locally. DoStart plays the turn through and ends with
 * a handshake: the other client messages the server, which sets FinishedOnRemote, and only then
 * does the authority side end the turn and ask the server to destroy this object.
 * FinishedOnRemote, UnitId and FieldIsFirstTurn are synced using dirty bits 1, 2 and 4.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities.Auras;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using SellaRo.Assets.Scripts.Client.Network;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Battle
{
	/// <summary>
	/// One networked object per unit turn, implementing IBattleUnitTurn for online play. Only the
	/// side where hasAuthority is true creates the countdown timer, picks the initial target and
	/// sends Commands; the other client mostly replays what the Rpcs tell it.
	/// </summary>
	public class OnlineBattleUnitTurn : NetworkBehaviour, IBattleUnitTurn
	{
		/// <summary>
		/// Set in Start by looking up UnitId in the TurnManager, so UnitId must already be synced
		/// when Start runs.
		/// </summary>
		public BattleUnit Unit { get; set; }

		/// <summary>
		/// Set in Start to a new OnlinePlayerController. The Rpc handlers cast it with `as` and
		/// call members on the result, so any other controller type leads to a
		/// NullReferenceException there.
		/// </summary>
		public IBattleUnitController Controller { get; set; }

		/// <summary>
		/// Set true only by the server's message handler registered in OnStartServer. DoStart on
		/// the authority side polls this every frame before ending the turn. Dirty bit 1.
		/// </summary>
		[SyncVar]
		public bool FinishedOnRemote;

		/// <summary>
		/// Id of the unit whose turn this is. Dirty bit 2, written before FieldIsFirstTurn in both
		/// serialization paths.
		/// </summary>
		[SyncVar]
		public long UnitId;

		/// <summary>
		/// Setting true also stops the countdown timer and destroys the clock, so this side sends
		/// no further ticks once the turn is finished. Setting false only stores the flag.
		/// </summary>
		public bool PlayerFinishedTheTurn
		{
			get
			{
				return _playerFinishedTheTurn;
			}
			set
			{
				_playerFinishedTheTurn = value;
				if (value && _countDownTimer != null)
				{
					_countDownTimer.Stop(false);
					_countDownTimer = null;
				}
				// Reads the backing field just assigned, so this is the same test as `value`.
				if (_playerFinishedTheTurn && _clock != null)
				{
					Destroy(_clock.gameObject);
					_clock = null;
				}
			}
		}

		/// <summary>
		/// Synced first-turn flag, dirty bit 4. Read and written through IsFirstTurn.
		/// </summary>
		[SyncVar]
		public bool FieldIsFirstTurn;

		/// <summary>
		/// The setter goes through NetworkFieldIsFirstTurn so the change is marked dirty and sent
		/// to clients; the getter returns the field directly.
		/// </summary>
		public bool IsFirstTurn
		{
			get
			{
				return this.FieldIsFirstTurn;
			}
			set
			{
				this.NetworkFieldIsFirstTurn = value;
			}
		}

		/// <summary>
		/// Local only and not synced; passed on to FireTurnStartedEvent.
		/// </summary>
		public bool IsNewWave { get; set; }

		/// <summary>
		/// Seconds left, as last received in RpcSetCountDownTime, or as set in OnStartAuthority.
		/// Each timer tick sends CountDown - 1, so the value only drops after the Command/Rpc round
		/// trip comes back.
		/// </summary>
		public int CountDown;

		/// <summary>
		/// Pending action that runs DoStart. Created in Start and stopped by ForceDestroyTurn.
		/// </summary>
		private PendingAction _doThingsAction;

		/// <summary>
		/// Exists only on the authority side. Cleared when the countdown reaches zero, when the
		/// turn is marked finished, or in OnDestroy.
		/// </summary>
		private Timer _countDownTimer;

		private bool _playerFinishedTheTurn;

		/// <summary>
		/// Clock instance spawned in Start. Destroyed once the turn is finished, either in the
		/// PlayerFinishedTheTurn setter or in the next RpcSetCountDownTime.
		/// </summary>
		private CountDownClock _clock;

		/// <summary>
		/// Must be assigned before Start runs, which instantiates its GameObject.
		/// </summary>
		public CountDownClock ClockPrefab;

		/// <summary>
		/// Set elsewhere while the player is picking an ability target. When time runs out,
		/// RpcSetCountDownTime stops it and clears target selection on all units.
		/// </summary>
		public PendingAction SelectingAbilityTarget;

		/// <summary>
		/// Added to the unit's position when placing the clock: 0.85 on x, 0.1 on y and -0.3 on z.
		/// </summary>
		private readonly Vector3 _clockOffsetFromHeroCard = new Vector3(0.85f, 0.1f, -0.3f);

		/// <summary>
		/// The kCmd ids are assigned in the static constructor. Each one is written into an
		/// outgoing Command message and maps back to the matching InvokeCmd method on the server.
		/// </summary>
		private static int kCmdCmdSetUseBattleAbility;

		private static int kCmdCmdSetUserNormalAbility;

		private static int kCmdCmdSetUnitTarget;

		private static int kCmdCmdComboCountChanged;

		private static int kCmdCmdRemoteUnitBurstGem;

		private static int kCmdCmdRemoteUnitPassiveAbilityTriggered;

		private static int kCmdCmdSetCountDownTime;

		private static int kCmdCmdForceStopController;

		/// <summary>
		/// The kRpc ids play the same role for Rpc messages and the InvokeRpc methods.
		/// </summary>
		private static int kRpcRpcSetUseBattleAbility;

		private static int kRpcRpcSetUserNormalAbility;

		private static int kRpcRpcSetUnitTarget;

		private static int kRpcRpcRemoteUnitPassiveAbilityTriggered;

		private static int kRpcRpcRemoteUnitBurstGem;

		private static int kRpcRpcComboCountChanged;

		private static int kRpcRpcSetCountDownTime;

		private static int kRpcRpcForceStopController;

		/// <summary>
		/// Stops the pending action running DoStart, then destroys the controller's GameObject and
		/// this one. It relies on Start having set _doThingsAction and Controller.
		/// </summary>
		public void ForceDestroyTurn()
		{
			this._doThingsAction.Stop(false);
			Destroy(((MonoBehaviour)this.Controller).gameObject);
			Destroy(base.gameObject);
		}

		public GameObject GetGameObject()
		{
			return base.gameObject;
		}

		/// <summary>
		/// Only the authority side may call this; anywhere else it throws. Abilities are sent by
		/// their index in Unit.Abilities. endTurn is true exactly when the ability used is the
		/// unit's NormalAbility.
		/// </summary>
		public void SetUseBattleAbility(long targetUnitId, BattleAbility ability)
		{
			if (base.hasAuthority)
			{
				int abilityIndex = this.Unit.GetAbilityIndex(ability);
				bool endTurn = ability == this.Unit.NormalAbility;
				this.CallCmdSetUseBattleAbility(targetUnitId, abilityIndex, endTurn);
				return;
			}
			throw new Exception("It's impossible you reach here!");
		}

		/// <summary>
		/// Passes the raw damage and packed energy/gem data straight through; same authority rule
		/// as above.
		/// </summary>
		public void SetUseNormalAbility(long targetUnitId, float initialDamage, byte[] energyChargeAndGemItemsData)
		{
			if (base.hasAuthority)
			{
				this.CallCmdSetUserNormalAbility(targetUnitId, initialDamage, energyChargeAndGemItemsData);
				return;
			}
			throw new Exception("It's impossible you reach here!");
		}

		/// <summary>
		/// Every Command below runs on the server and does nothing but rebroadcast its arguments as
		/// the matching ClientRpc, so all clients, the sender included, receive the action.
		/// </summary>
		[Command]
		private void CmdSetUseBattleAbility(long targetUnitId, int abilityIndex, bool endTurn)
		{
			this.CallRpcSetUseBattleAbility(targetUnitId, abilityIndex, endTurn);
		}

		[Command]
		private void CmdSetUserNormalAbility(long targetUnitId, float initialDamage, byte[] energyChargeAndGemItemsData)
		{
			this.CallRpcSetUserNormalAbility(targetUnitId, initialDamage, energyChargeAndGemItemsData);
		}

		[Command]
		public void CmdSetUnitTarget(long unitId, long targetUnitId)
		{
			this.CallRpcSetUnitTarget(unitId, targetUnitId);
		}

		[Command]
		private void CmdComboCountChanged(byte comboCount)
		{
			this.CallRpcComboCountChanged(comboCount);
		}

		[Command]
		public void CmdRemoteUnitBurstGem(int element, int energy, bool hasItem)
		{
			this.CallRpcRemoteUnitBurstGem(element, energy, hasItem);
		}

		[Command]
		public void CmdRemoteUnitPassiveAbilityTriggered(long unitId, int abilityIndex, byte[] args)
		{
			this.CallRpcRemoteUnitPassiveAbilityTriggered(unitId, abilityIndex, args);
		}

		[Command]
		public void CmdSetCountDownTime(int value)
		{
			this.CallRpcSetCountDownTime(value);
		}

		[Command]
		public void CmdForceStopController()
		{
			this.CallRpcForceStopController();
		}

		/// <summary>
		/// Runs on every client, the authority side included, because the controller performs the
		/// ability only when this Rpc arrives.
		/// </summary>
		[ClientRpc]
		private void RpcSetUseBattleAbility(long targetUnitId, int abilityIndex, bool endTurn)
		{
			// An index out of range is dropped silently, but an in-range index that points at a
			// non-battle ability throws below.
			if (!IsValidAbilityIndex(this.Unit, abilityIndex))
			{
				return;
			}
			if (!(this.Unit.Abilities[abilityIndex] is BattleAbility))
			{
				throw new Exception("The ability you are trying to use is not a battle ability!");
			}
			// Marking the turn finished before the controller acts stops the timer and clock, so a
			// timeout cannot fire while the final ability plays.
			if (endTurn)
			{
				this.PlayerFinishedTheTurn = true;
			}
			(this.Controller as OnlinePlayerController).OnlineUseBattleAbility(targetUnitId, abilityIndex);
		}

		/// <summary>
		/// Every client hands the target, damage and packed data to the controller; this Rpc does
		/// no checks of its own.
		/// </summary>
		[ClientRpc]
		private void RpcSetUserNormalAbility(long targetUnitId, float initialDamage, byte[] energyChargeAndGemItemsData)
		{
			(this.Controller as OnlinePlayerController).OnlineUseNormalAbility(targetUnitId, initialDamage, energyChargeAndGemItemsData);
		}

		/// <summary>
		/// An unknown unit id ends the call. An unknown target id sets the unit's target to null.
		/// </summary>
		[ClientRpc]
		private void RpcSetUnitTarget(long unitId, long targetUnitId)
		{
			BattleUnit battleUnit = GamePlayContext.Instance.TurnManager.GetBattleUnit(unitId);
			BattleUnit targetUnit = GamePlayContext.Instance.TurnManager.GetBattleUnit(targetUnitId);
			if (battleUnit == null)
			{
				return;
			}
			// The authority side fired its highlight events itself before sending the Command, so
			// only the other client clears the old highlight and shows the new one here.
			if (battleUnit.TargetUnit != null && !base.hasAuthority)
			{
				GamePlayContext.Instance.FireUnitSetAsTarget(battleUnit.TargetUnit, false);
			}
			battleUnit.TargetUnit = targetUnit;
			if (!base.hasAuthority)
			{
				GamePlayContext.Instance.FireUnitSetAsTarget(battleUnit.TargetUnit, true);
			}
		}

		/// <summary>
		/// The authority side already ran the passive ability locally, so only the other client
		/// replays it.
		/// </summary>
		[ClientRpc]
		private void RpcRemoteUnitPassiveAbilityTriggered(long unitId, int abilityIndex, byte[] data)
		{
			if (base.hasAuthority)
			{
				return;
			}
			BattleUnit battleUnit = GamePlayContext.Instance.TurnManager.GetBattleUnit(unitId);
			if (!IsValidAbilityIndex(battleUnit, abilityIndex))
			{
				return;
			}
			HeroAbility heroAbility = battleUnit.Abilities[abilityIndex];
			if (!(heroAbility is PassiveAbility))
			{
				throw new Exception("The ability triggered is not a passive ability!");
			}
			// The ability reads its own arguments from the byte array; their layout is defined by
			// the ability that wrote them.
			BinaryReader binaryReader = new BinaryReader(new MemoryStream(data));
			(heroAbility as PassiveAbility).RemoteUnitUsed(binaryReader);
			binaryReader.Close();
		}

		/// <summary>
		/// The element crosses the wire as an int and is cast back to GemElement here; the
		/// authority side skips it.
		/// </summary>
		[ClientRpc]
		private void RpcRemoteUnitBurstGem(int element, int energy, bool hasItem)
		{
			if (base.hasAuthority)
			{
				return;
			}
			Unit.OnRemoteBurstingGem((GlobalCommon.GemElement)element, energy, hasItem);
		}

		/// <summary>
		/// Replays the other player's combo on the non-authority client, then marks the turn
		/// finished, because a combo ends that player's input.
		/// </summary>
		[ClientRpc]
		private void RpcComboCountChanged(byte comboCount)
		{
			if (base.hasAuthority)
			{
				return;
			}
			Unit.PrepareAttack((int)comboCount);
			// The clip number is capped at 10: comboCount 3 plays "BurstCombo4", and comboCount 12
			// gives Min(13, 10), which plays "BurstCombo10".
			int comboClipNumber = Math.Min(comboCount + 1, 10);
			PlaySFX playSFX = PendingAction.CreateNew<PlaySFX>("Play burst gem group sfx", null);
			playSFX.ClipName = "BurstCombo" + comboClipNumber;
			this.PlayerFinishedTheTurn = true;
		}

		/// <summary>
		/// Every client stores the new value, raises the timer event with its authority flag and
		/// updates or removes the clock.
		/// </summary>
		[ClientRpc]
		private void RpcSetCountDownTime(int value)
		{
			this.CountDown = value;
			GamePlayContext.Instance.FireTurnTimerCountDown(base.hasAuthority, value);
			// The clock is destroyed here as well as in the PlayerFinishedTheTurn setter, because
			// on the non-authority client the flag can be set while ticks are still arriving.
			if (this._clock != null)
			{
				if (this.PlayerFinishedTheTurn)
				{
					Destroy(this._clock.gameObject);
					this._clock = null;
				}
				else
				{
					this._clock.SetCurrentSecondsLeft(value);
				}
			}
			// Only the authority side handles the timeout, and only once, because
			// PlayerFinishedTheTurn is set at the end of this block.
			if (base.hasAuthority && this.CountDown == 0 && !this.PlayerFinishedTheTurn)
			{
				// Ends any target picking in progress: every unit leaves target-selection status
				// and the pending selection is stopped.
				if (this.SelectingAbilityTarget != null)
				{
					foreach (BattleUnit battleUnit in GamePlayContext.Instance.TurnManager.GetUnits())
					{
						battleUnit.SetIsInTargetSelectionStatus(false);
					}
					this.SelectingAbilityTarget.Stop(false);
					this.SelectingAbilityTarget = null;
				}
				// The controller is stopped locally at once; the Command then echoes
				// RpcForceStopController to every client, so the local flag gets set a second
				// time.
				this.ForceStopController();
				this.CallCmdForceStopController();
				this.PlayerFinishedTheTurn = true;
			}
		}

		[ClientRpc]
		private void RpcForceStopController()
		{
			this.ForceStopController();
		}

		/// <summary>
		/// A null unit or null ability list is rejected. With 4 abilities, indexes 0 to 3 pass,
		/// while -1 and 4 fail.
		/// </summary>
		private static bool IsValidAbilityIndex(BattleUnit unit, int abilityIndex)
		{
			return unit != null && unit.Abilities != null && abilityIndex >= 0 && abilityIndex < unit.Abilities.Count();
		}

		/// <summary>
		/// Sets the controller's ForceStop flag; this throws a NullReferenceException if Controller
		/// is not an OnlinePlayerController.
		/// </summary>
		private void ForceStopController()
		{
			(this.Controller as OnlinePlayerController).ForceStop = true;
		}

		/// <summary>
		/// Runs on each client. Unit has to be resolved first, because the controller, the log
		/// line, the pending action's name and the clock's position all depend on it.
		/// </summary>
		private void Start()
		{
			this.Unit = GamePlayContext.Instance.TurnManager.GetBattleUnit(this.UnitId);
			OnlinePlayerController onlinePlayerController = new GameObject("Online Player Controller").AddComponent<OnlinePlayerController>();
			onlinePlayerController.ControlledUnit = this.Unit;
			onlinePlayerController.transform.SetParent(base.gameObject.transform);
			this.Controller = onlinePlayerController;
			InGameDebugManager.Instance.Append(string.Format("Battle Unit Turn for unit {0} starts! IsLocal is {1}", this.Unit.Id, this.Unit.IsLocalPlayer));
			// The turn's logic runs inside this pending action, which is named after the unit, for
			// example "Archer's turn".
			this._doThingsAction = PendingAction.CreateNew(this.Unit.Name + "'s turn", new Func<IEnumerator>(this.DoStart), null);
			// Set before DoStart runs. DoStart clears it at the end only if it still points to
			// this turn.
			GamePlayContext.Instance.TurnManager.CurrentTurn = this;
			// Unsubscribed in OnDestroy. Only the authority side forwards the event.
			GamePlayContext.Instance.ComboCountChanged += this.OnComboCountChanged;
			// Goes through the Network setter so the reset is marked dirty under bit 1.
			this.NetworkFinishedOnRemote = false;
			this.PlayerFinishedTheTurn = false;
			// For a unit at (2, 0, 1), the clock appears at (2.85, 0.1, 0.7). It starts at
			// SecondsInEachTurn from BattleSettings.
			this._clock = Instantiate(this.ClockPrefab.gameObject, this.Unit.transform.position + this._clockOffsetFromHeroCard, Quaternion.identity).GetComponent<CountDownClock>();
			this._clock.TotalSecondsLeft = BattleSettings.Instance.SecondsInEachTurn;
		}

		/// <summary>
		/// Forwards local combo counts from the authority side only. Values above 255 wrap when
		/// cast to byte, since the cast is unchecked; 256 becomes 0.
		/// </summary>
		private void OnComboCountChanged(GemLocation location, int comboCount)
		{
			if (!base.hasAuthority)
			{
				return;
			}
			this.CallCmdComboCountChanged((byte)comboCount);
		}

		/// <summary>
		/// On the server, the non-authority client's "turn finished" message sets FinishedOnRemote,
		/// and that value then syncs to all clients under bit 1.
		/// </summary>
		public override void OnStartServer()
		{
			NetworkServer.RegisterHandler((short)MyNetworkMsgs.MyMsgType.BattleUnitTurnFinishedOnRemote, delegate(NetworkMessage msg)
			{
				this.NetworkFinishedOnRemote = true;
			});
		}

		/// <summary>
		/// Runs only on the side that owns this object. It sets the full count locally, broadcasts
		/// it so every clock starts from the same value, and starts a repeating 1000 ms timer.
		/// </summary>
		public override void OnStartAuthority()
		{
			this.CountDown = BattleSettings.Instance.SecondsInEachTurn;
			this.CallCmdSetCountDownTime(BattleSettings.Instance.SecondsInEachTurn);
			this._countDownTimer = Timer.Create("Battle Unit Turn Count Down Timer", 1000, true, new Action<Timer>(this.OnCountDownTimer));
			InGameDebugManager.Instance.Append("Count Down Timer is created!");
		}

		/// <summary>
		/// Plays the whole turn on each client: first-turn setup, target highlight, start-of-turn
		/// health changes, the controller's actions, buff countdown, cleanup, then the end-of-turn
		/// handshake.
		/// </summary>
		private IEnumerator DoStart()
		{
			// First turn only: each unit's auras are switched on and its BeforeBattleStarts
			// passives fire, then both sides' formation buffs are applied.
			if (this.IsFirstTurn)
			{
				foreach (BattleUnit battleUnit in GamePlayContext.Instance.TurnManager.GetUnits())
				{
					Aura.ActivateAuras(battleUnit);
					foreach (PassiveAbility passiveAbility in battleUnit.Abilities.OfType<PassiveAbility>())
					{
						if (passiveAbility.TriggerType == PassiveAbility.AbilityTriggerType.BeforeBattleStarts)
						{
							passiveAbility.Use(new OnlinePassiveAbilityTriggeredEmptyArgs());
						}
					}
				}
				GamePlayContext.Instance.ActivateBattleFormationBuff(true, GamePlayContext.Instance.LocalPlayer.UsedFormationType, 0);
				GamePlayContext.Instance.ActivateBattleFormationBuff(false, GamePlayContext.Instance.Opponent.UsedFormationType, 0);
			}
			this.Unit.OnMyTurnStarted();
			GamePlayContext.Instance.FireTurnStartedEvent(this, this.IsFirstTurn, this.IsNewWave);
			// The local player's unit keeps a living target. Otherwise it takes the opposing
			// formation's first valid unit, highlights it and sends a Command so the other client
			// learns the choice.
			if (this.Unit.IsLocalPlayer)
			{
				if (this.Unit.TargetUnit == null || !this.Unit.TargetUnit.Alive)
				{
					BattleUnit firstValidUnit = GamePlayContext.Instance.GetOpponentTeamFormation(this.Unit).GetFirstValidUnit();
					GamePlayContext.Instance.FireUnitSetAsTarget(firstValidUnit, true);
					this.CallCmdSetUnitTarget(this.Unit.Id, firstValidUnit.Id);
				}
				else
				{
					GamePlayContext.Instance.FireUnitSetAsTarget(this.Unit.TargetUnit, true);
				}
			}
			else if (this.Unit.TargetUnit != null)
			{
				GamePlayContext.Instance.FireUnitSetAsTarget(this.Unit.TargetUnit, true);
			}
			// Damage-over-time and heal-over-time resolve before the unit acts.
			yield return this.HealthChangedBeforeTurnStarted().Coroutine;
			// A unit killed by those effects gets no actions and no buff countdown.
			if (this.Unit.Alive)
			{
				// A SkipTurnBuff on the unit skips only the controller's actions; its buffs still
				// count down below.
				if (this.Unit.StatusEffects.FirstOrDefault((StatusEffect b) => b is SkipTurnBuff) == null)
				{
					yield return base.StartCoroutine(this.Controller.DoThings());
				}
				this.UpdateBuffs(this.Unit);
			}
			// Cleanup happens on both sides: the target highlight is cleared, a dead unit's object
			// is destroyed and the controller is removed.
			this.Unit.OnMyTurnFinished();
			GamePlayContext.Instance.FireUnitSetAsTarget(this.Unit.TargetUnit, false);
			if (!this.Unit.Alive)
			{
				Destroy(this.Unit.gameObject);
			}
			// A newer turn may already have replaced CurrentTurn, so it is cleared only if it
			// still points to this turn.
			if (GamePlayContext.Instance.TurnManager.CurrentTurn == this)
			{
				GamePlayContext.Instance.TurnManager.CurrentTurn = null;
			}
			Destroy(((MonoBehaviour)this.Controller).gameObject);
			// Handshake: the authority side waits frame by frame until FinishedOnRemote arrives
			// from the server, then ends the turn, asks the server to destroy this object and
			// checks for the end of the game or the next wave.
			if (base.hasAuthority)
			{
				while (!this.FinishedOnRemote)
				{
					yield return null;
				}
				InGameDebugManager.Instance.Append(string.Format("Battle Unit Turn for unit {0} finished! IsLocal is {1}", this.Unit.Id, this.Unit.IsLocalPlayer));
				GamePlayContext.Instance.FireTurnEndedEvent(this);
				GamePlayContext.Instance.LocalPlayer.CallCmdDestroyBattleUnitTurn(base.netId);
				GamePlayContext.Instance.CheckAndHandleEndGameOrNextWave();
			}
			else
			{
				// The non-authority client reports its copy of the turn finished; the handler
				// registered in OnStartServer sets FinishedOnRemote.
				MyNetworkManager.Instance.client.Send((short)MyNetworkMsgs.MyMsgType.BattleUnitTurnFinishedOnRemote, new EmptyMessage());
				InGameDebugManager.Instance.Append(string.Format("Battle Unit Turn for unit {0} finished! IsLocal is {1}", this.Unit.Id, this.Unit.IsLocalPlayer));
				GamePlayContext.Instance.FireTurnEndedEvent(this);
			}
			yield break;
		}

		/// <summary>
		/// Each tick sends CountDown - 1, but CountDown itself changes only when the Rpc returns.
		/// With 30 seconds the ticks send 29, then 28, and so on. If an Rpc is late, the next tick
		/// sends the same value again.
		/// </summary>
		private void OnCountDownTimer(Timer timer)
		{
			this.CallCmdSetCountDownTime(this.CountDown - 1);
			// The timer stops once it has sent 0; that zero, arriving in RpcSetCountDownTime,
			// triggers the timeout.
			if (this.CountDown - 1 == 0)
			{
				timer.Stop(false);
				this._countDownTimer = null;
			}
			InGameDebugManager.Instance.Append("Count down to " + (this.CountDown - 1));
		}

		/// <summary>
		/// Builds one list of health changes from the unit's status effects and applies it in a
		/// single HealthChange call, returning the pending action the caller waits on.
		/// </summary>
		private PendingAction HealthChangedBeforeTurnStarted()
		{
			List<BattleUnit.HealthChangedArgs> healthChanges = new List<BattleUnit.HealthChangedArgs>();
			IEnumerable<IInflictDamageEachTurnBeforeActionBuff> damageBuffs = from effect in this.Unit.StatusEffects.MyWhere((StatusEffect effect) => effect is IInflictDamageEachTurnBeforeActionBuff)
				select effect as IInflictDamageEachTurnBeforeActionBuff;
			foreach (IInflictDamageEachTurnBeforeActionBuff inflictDamageEachTurnBeforeActionBuff in damageBuffs)
			{
				// Damage is negated so that it lowers health, and its hit effect is taken from the
				// buff's element.
				healthChanges.Add(new BattleUnit.HealthChangedArgs(-inflictDamageEachTurnBeforeActionBuff.DamageEachTurn, inflictDamageEachTurnBeforeActionBuff.GemElement, false, false, false,
				                                          BattleAbility.GetHitEffectTypeFromElement(inflictDamageEachTurnBeforeActionBuff.GemElement), false));
			}
			List<GainHPEachTurnBeforeActionBuff> bufflist = (from effect in this.Unit.StatusEffects.MyWhere((StatusEffect effect) => effect is GainHPEachTurnBeforeActionBuff)
			                                                 select effect as GainHPEachTurnBeforeActionBuff).MyToList<GainHPEachTurnBeforeActionBuff>();
			foreach (GainHPEachTurnBeforeActionBuff gainHPEachTurnBeforeActionBuff in bufflist)
			{
				// The heal is a percentage of FinalHealth, with a minimum of 1: 1000 HP at 5%
				// heals 50, while 10 HP at 5% gives 0.5, which truncates to 0 and is raised to 1.
				int healAmount = Mathf.Max(1, (int)((float)this.Unit.FinalHealth * gainHPEachTurnBeforeActionBuff.GainHPPercentage / 100f));
				healthChanges.Add(new BattleUnit.HealthChangedArgs(healAmount, gainHPEachTurnBeforeActionBuff.GemElement, false, false, false,
				                                          BattleAbility.HitEffectType.Heal, false));
			}
			return this.Unit.HealthChange(healthChanges, false);
		}

		/// <summary>
		/// The buff list is copied before iterating. Buffs are not removed here; only their
		/// counters change.
		/// </summary>
		private void UpdateBuffs(BattleUnit unit)
		{
			List<UnitBuff> unitBuffs = (from effect in unit.StatusEffects.MyWhere((StatusEffect effect) => effect is UnitBuff)
			                       select effect as UnitBuff).MyToList<UnitBuff>();
			foreach (UnitBuff unitBuff in unitBuffs)
			{
				// A pending skip count is used up before TurnsLeft drops. ShouldSkipTurnCount 1
				// with TurnsLeft 3 becomes 0 and 3 after this turn, then 0 and 2 after the next.
				// Permanent buffs keep their TurnsLeft.
				if (unitBuff.ShouldSkipTurnCount > 0)
				{
					unitBuff.ShouldSkipTurnCount--;
				}
				else if (!unitBuff.IsPermanent())
				{
					unitBuff.TurnsLeft--;
				}
			}
		}

		/// <summary>
		/// Stops the timer if it is still running and detaches from the combo event, so a destroyed
		/// turn sends no further Commands.
		/// </summary>
		private void OnDestroy()
		{
			if (this._countDownTimer != null)
			{
				this._countDownTimer.Stop(false);
				this._countDownTimer = null;
			}
			GamePlayContext.Instance.ComboCountChanged -= this.OnComboCountChanged;
			// Reads Unit.Id, so it needs Start to have resolved Unit.
			Debug.LogWarning(string.Format("The turn of unit {0} is being destroyed", this.Unit.Id));
		}

		private void Update()
		{
		}

		private void UNetVersion()
		{
		}

		/// <summary>
		/// Each Network setter writes through SetSyncVar with its dirty bit; OnSerialize and
		/// OnDeserialize read the same bit values.
		/// </summary>
		public bool NetworkFinishedOnRemote
		{
			get
			{
				return this.FinishedOnRemote;
			}
			[param: In]
			set
			{
				base.SetSyncVar<bool>(value, ref this.FinishedOnRemote, 1u);
			}
		}

		public long NetworkUnitId
		{
			get
			{
				return this.UnitId;
			}
			[param: In]
			set
			{
				base.SetSyncVar<long>(value, ref this.UnitId, 2u);
			}
		}

		public bool NetworkFieldIsFirstTurn
		{
			get
			{
				return this.FieldIsFirstTurn;
			}
			[param: In]
			set
			{
				base.SetSyncVar<bool>(value, ref this.FieldIsFirstTurn, 4u);
			}
		}

		/// <summary>
		/// Each InvokeCmd method is the server's entry point for an incoming Command. It refuses to
		/// run when the server is not active, then reads the arguments in exactly the order the
		/// matching CallCmd method wrote them; ids cross the wire as packed unsigned values and are
		/// cast back to long.
		/// </summary>
		protected static void InvokeCmdCmdSetUseBattleAbility(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("Command CmdSetUseBattleAbility called on client.");
				return;
			}
			((OnlineBattleUnitTurn)obj).CmdSetUseBattleAbility((long)reader.ReadPackedUInt64(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeCmdCmdSetUserNormalAbility(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("Command CmdSetUserNormalAbility called on client.");
				return;
			}
			((OnlineBattleUnitTurn)obj).CmdSetUserNormalAbility((long)reader.ReadPackedUInt64(), reader.ReadSingle(), reader.ReadBytesAndSize());
		}

		protected static void InvokeCmdCmdSetUnitTarget(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("Command CmdSetUnitTarget called on client.");
				return;
			}
			((OnlineBattleUnitTurn)obj).CmdSetUnitTarget((long)reader.ReadPackedUInt64(), (long)reader.ReadPackedUInt64());
		}

		protected static void InvokeCmdCmdComboCountChanged(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("Command CmdComboCountChanged called on client.");
				return;
			}
			((OnlineBattleUnitTurn)obj).CmdComboCountChanged((byte)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdRemoteUnitBurstGem(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("Command CmdRemoteUnitBurstGem called on client.");
				return;
			}
			((OnlineBattleUnitTurn)obj).CmdRemoteUnitBurstGem((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeCmdCmdRemoteUnitPassiveAbilityTriggered(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("Command CmdRemoteUnitPassiveAbilityTriggered called on client.");
				return;
			}
			((OnlineBattleUnitTurn)obj).CmdRemoteUnitPassiveAbilityTriggered((long)reader.ReadPackedUInt64(), (int)reader.ReadPackedUInt32(), reader.ReadBytesAndSize());
		}

		protected static void InvokeCmdCmdSetCountDownTime(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("Command CmdSetCountDownTime called on client.");
				return;
			}
			((OnlineBattleUnitTurn)obj).CmdSetCountDownTime((int)reader.ReadPackedUInt32());
		}

		protected static void InvokeCmdCmdForceStopController(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("Command CmdForceStopController called on client.");
				return;
			}
			((OnlineBattleUnitTurn)obj).CmdForceStopController();
		}

		/// <summary>
		/// Each CallCmd method sends its Command from a client. Refuses to run without an active
		/// client.
		/// </summary>
		public void CallCmdSetUseBattleAbility(long targetUnitId, int abilityIndex, bool endTurn)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("Command function CmdSetUseBattleAbility called on server.");
				return;
			}
			// On a host the Command runs directly, with no message sent.
			if (base.isServer)
			{
				this.CmdSetUseBattleAbility(targetUnitId, abilityIndex, endTurn);
				return;
			}
			// Message layout: a leading short 0, the Command message type, this Command's id, the
			// object's netId, then the arguments in the order the Invoke method reads them.
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write(MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdSetUseBattleAbility);
			networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt64((ulong)targetUnitId);
			networkWriter.WritePackedUInt32((uint)abilityIndex);
			networkWriter.Write(endTurn);
			base.SendCommandInternal(networkWriter, 0, "CmdSetUseBattleAbility");
		}

		public void CallCmdSetUserNormalAbility(long targetUnitId, float initialDamage, byte[] energyChargeAndGemItemsData)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("Command function CmdSetUserNormalAbility called on server.");
				return;
			}
			if (base.isServer)
			{
				this.CmdSetUserNormalAbility(targetUnitId, initialDamage, energyChargeAndGemItemsData);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write(MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdSetUserNormalAbility);
			networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt64((ulong)targetUnitId);
			networkWriter.Write(initialDamage);
			// Writes the array together with its length; ReadBytesAndSize on the other end reads
			// it back.
			networkWriter.WriteBytesFull(energyChargeAndGemItemsData);
			base.SendCommandInternal(networkWriter, 0, "CmdSetUserNormalAbility");
		}

		public void CallCmdSetUnitTarget(long unitId, long targetUnitId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("Command function CmdSetUnitTarget called on server.");
				return;
			}
			if (base.isServer)
			{
				this.CmdSetUnitTarget(unitId, targetUnitId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write(MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdSetUnitTarget);
			networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt64((ulong)unitId);
			networkWriter.WritePackedUInt64((ulong)targetUnitId);
			base.SendCommandInternal(networkWriter, 0, "CmdSetUnitTarget");
		}

		public void CallCmdComboCountChanged(byte comboCount)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("Command function CmdComboCountChanged called on server.");
				return;
			}
			if (base.isServer)
			{
				this.CmdComboCountChanged(comboCount);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write(MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdComboCountChanged);
			networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)comboCount);
			base.SendCommandInternal(networkWriter, 0, "CmdComboCountChanged");
		}

		public void CallCmdRemoteUnitBurstGem(int element, int energy, bool hasItem)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("Command function CmdRemoteUnitBurstGem called on server.");
				return;
			}
			if (base.isServer)
			{
				this.CmdRemoteUnitBurstGem(element, energy, hasItem);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write(MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdRemoteUnitBurstGem);
			networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)element);
			networkWriter.WritePackedUInt32((uint)energy);
			networkWriter.Write(hasItem);
			base.SendCommandInternal(networkWriter, 0, "CmdRemoteUnitBurstGem");
		}

		public void CallCmdRemoteUnitPassiveAbilityTriggered(long unitId, int abilityIndex, byte[] args)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("Command function CmdRemoteUnitPassiveAbilityTriggered called on server.");
				return;
			}
			if (base.isServer)
			{
				this.CmdRemoteUnitPassiveAbilityTriggered(unitId, abilityIndex, args);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write(MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdRemoteUnitPassiveAbilityTriggered);
			networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt64((ulong)unitId);
			networkWriter.WritePackedUInt32((uint)abilityIndex);
			networkWriter.WriteBytesFull(args);
			base.SendCommandInternal(networkWriter, 0, "CmdRemoteUnitPassiveAbilityTriggered");
		}

		public void CallCmdSetCountDownTime(int value)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("Command function CmdSetCountDownTime called on server.");
				return;
			}
			if (base.isServer)
			{
				this.CmdSetCountDownTime(value);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write(MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdSetCountDownTime);
			networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)value);
			base.SendCommandInternal(networkWriter, 0, "CmdSetCountDownTime");
		}

		public void CallCmdForceStopController()
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("Command function CmdForceStopController called on server.");
				return;
			}
			if (base.isServer)
			{
				this.CmdForceStopController();
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write(MsgType.Command);
			networkWriter.WritePackedUInt32((uint)kCmdCmdForceStopController);
			networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
			base.SendCommandInternal(networkWriter, 0, "CmdForceStopController");
		}

		/// <summary>
		/// Each InvokeRpc method is a client's entry point for an incoming Rpc. It reads the
		/// arguments in the order the matching CallRpc method wrote them.
		/// </summary>
		protected static void InvokeRpcRpcSetUseBattleAbility(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("RPC RpcSetUseBattleAbility called on server.");
				return;
			}
			((OnlineBattleUnitTurn)obj).RpcSetUseBattleAbility((long)reader.ReadPackedUInt64(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeRpcRpcSetUserNormalAbility(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("RPC RpcSetUserNormalAbility called on server.");
				return;
			}
			((OnlineBattleUnitTurn)obj).RpcSetUserNormalAbility((long)reader.ReadPackedUInt64(), reader.ReadSingle(), reader.ReadBytesAndSize());
		}

		protected static void InvokeRpcRpcSetUnitTarget(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("RPC RpcSetUnitTarget called on server.");
				return;
			}
			((OnlineBattleUnitTurn)obj).RpcSetUnitTarget((long)reader.ReadPackedUInt64(), (long)reader.ReadPackedUInt64());
		}

		protected static void InvokeRpcRpcRemoteUnitPassiveAbilityTriggered(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("RPC RpcRemoteUnitPassiveAbilityTriggered called on server.");
				return;
			}
			((OnlineBattleUnitTurn)obj).RpcRemoteUnitPassiveAbilityTriggered((long)reader.ReadPackedUInt64(), (int)reader.ReadPackedUInt32(), reader.ReadBytesAndSize());
		}

		protected static void InvokeRpcRpcRemoteUnitBurstGem(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("RPC RpcRemoteUnitBurstGem called on server.");
				return;
			}
			((OnlineBattleUnitTurn)obj).RpcRemoteUnitBurstGem((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean());
		}

		protected static void InvokeRpcRpcComboCountChanged(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("RPC RpcComboCountChanged called on server.");
				return;
			}
			((OnlineBattleUnitTurn)obj).RpcComboCountChanged((byte)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcSetCountDownTime(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("RPC RpcSetCountDownTime called on server.");
				return;
			}
			((OnlineBattleUnitTurn)obj).RpcSetCountDownTime((int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcForceStopController(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("RPC RpcForceStopController called on server.");
				return;
			}
			((OnlineBattleUnitTurn)obj).RpcForceStopController();
		}

		/// <summary>
		/// Each CallRpc method runs only on an active server; it builds the message with the same
		/// layout as the Command messages, using the Rpc message type, and sends it to the clients.
		/// </summary>
		public void CallRpcSetUseBattleAbility(long targetUnitId, int abilityIndex, bool endTurn)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("RPC Function RpcSetUseBattleAbility called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write(MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcSetUseBattleAbility);
			networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt64((ulong)targetUnitId);
			networkWriter.WritePackedUInt32((uint)abilityIndex);
			networkWriter.Write(endTurn);
			this.SendRPCInternal(networkWriter, 0, "RpcSetUseBattleAbility");
		}

		public void CallRpcSetUserNormalAbility(long targetUnitId, float initialDamage, byte[] energyChargeAndGemItemsData)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("RPC Function RpcSetUserNormalAbility called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write(MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcSetUserNormalAbility);
			networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt64((ulong)targetUnitId);
			networkWriter.Write(initialDamage);
			networkWriter.WriteBytesFull(energyChargeAndGemItemsData);
			this.SendRPCInternal(networkWriter, 0, "RpcSetUserNormalAbility");
		}

		public void CallRpcSetUnitTarget(long unitId, long targetUnitId)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("RPC Function RpcSetUnitTarget called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write(MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcSetUnitTarget);
			networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt64((ulong)unitId);
			networkWriter.WritePackedUInt64((ulong)targetUnitId);
			this.SendRPCInternal(networkWriter, 0, "RpcSetUnitTarget");
		}

		public void CallRpcRemoteUnitPassiveAbilityTriggered(long unitId, int abilityIndex, byte[] data)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("RPC Function RpcRemoteUnitPassiveAbilityTriggered called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write(MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcRemoteUnitPassiveAbilityTriggered);
			networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt64((ulong)unitId);
			networkWriter.WritePackedUInt32((uint)abilityIndex);
			networkWriter.WriteBytesFull(data);
			this.SendRPCInternal(networkWriter, 0, "RpcRemoteUnitPassiveAbilityTriggered");
		}

		public void CallRpcRemoteUnitBurstGem(int element, int energy, bool hasItem)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("RPC Function RpcRemoteUnitBurstGem called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write(MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcRemoteUnitBurstGem);
			networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)element);
			networkWriter.WritePackedUInt32((uint)energy);
			networkWriter.Write(hasItem);
			this.SendRPCInternal(networkWriter, 0, "RpcRemoteUnitBurstGem");
		}

		public void CallRpcComboCountChanged(byte comboCount)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("RPC Function RpcComboCountChanged called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write(MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcComboCountChanged);
			networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)comboCount);
			this.SendRPCInternal(networkWriter, 0, "RpcComboCountChanged");
		}

		public void CallRpcSetCountDownTime(int value)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("RPC Function RpcSetCountDownTime called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write(MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcSetCountDownTime);
			networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)value);
			this.SendRPCInternal(networkWriter, 0, "RpcSetCountDownTime");
		}

		public void CallRpcForceStopController()
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("RPC Function RpcForceStopController called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write(MsgType.Rpc);
			networkWriter.WritePackedUInt32((uint)kRpcRpcForceStopController);
			networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
			this.SendRPCInternal(networkWriter, 0, "RpcForceStopController");
		}

		/// <summary>
		/// Assigns every Command and Rpc id and registers it with the handler that reads it. Both
		/// ends must agree on these ids for messages to reach the right method.
		/// </summary>
		static OnlineBattleUnitTurn()
		{
			kCmdCmdSetUseBattleAbility = 1517434977;
			NetworkBehaviour.RegisterCommandDelegate(typeof(OnlineBattleUnitTurn), kCmdCmdSetUseBattleAbility, new NetworkBehaviour.CmdDelegate(OnlineBattleUnitTurn.InvokeCmdCmdSetUseBattleAbility));
			kCmdCmdSetUserNormalAbility = -2119097950;
			NetworkBehaviour.RegisterCommandDelegate(typeof(OnlineBattleUnitTurn), kCmdCmdSetUserNormalAbility, new NetworkBehaviour.CmdDelegate(OnlineBattleUnitTurn.InvokeCmdCmdSetUserNormalAbility));
			kCmdCmdSetUnitTarget = -1199613429;
			NetworkBehaviour.RegisterCommandDelegate(typeof(OnlineBattleUnitTurn), kCmdCmdSetUnitTarget, new NetworkBehaviour.CmdDelegate(OnlineBattleUnitTurn.InvokeCmdCmdSetUnitTarget));
			kCmdCmdComboCountChanged = 1752961319;
			NetworkBehaviour.RegisterCommandDelegate(typeof(OnlineBattleUnitTurn), kCmdCmdComboCountChanged, new NetworkBehaviour.CmdDelegate(OnlineBattleUnitTurn.InvokeCmdCmdComboCountChanged));
			kCmdCmdRemoteUnitBurstGem = 1899174853;
			NetworkBehaviour.RegisterCommandDelegate(typeof(OnlineBattleUnitTurn), kCmdCmdRemoteUnitBurstGem, new NetworkBehaviour.CmdDelegate(OnlineBattleUnitTurn.InvokeCmdCmdRemoteUnitBurstGem));
			kCmdCmdRemoteUnitPassiveAbilityTriggered = -1098084578;
			NetworkBehaviour.RegisterCommandDelegate(typeof(OnlineBattleUnitTurn), kCmdCmdRemoteUnitPassiveAbilityTriggered, new NetworkBehaviour.CmdDelegate(OnlineBattleUnitTurn.InvokeCmdCmdRemoteUnitPassiveAbilityTriggered));
			kCmdCmdSetCountDownTime = -257764568;
			NetworkBehaviour.RegisterCommandDelegate(typeof(OnlineBattleUnitTurn), kCmdCmdSetCountDownTime, new NetworkBehaviour.CmdDelegate(OnlineBattleUnitTurn.InvokeCmdCmdSetCountDownTime));
			kCmdCmdForceStopController = 1953574365;
			NetworkBehaviour.RegisterCommandDelegate(typeof(OnlineBattleUnitTurn), kCmdCmdForceStopController, new NetworkBehaviour.CmdDelegate(OnlineBattleUnitTurn.InvokeCmdCmdForceStopController));
			kRpcRpcSetUseBattleAbility = 649881803;
			NetworkBehaviour.RegisterRpcDelegate(typeof(OnlineBattleUnitTurn), kRpcRpcSetUseBattleAbility, new NetworkBehaviour.CmdDelegate(OnlineBattleUnitTurn.InvokeRpcRpcSetUseBattleAbility));
			kRpcRpcSetUserNormalAbility = 1051524728;
			NetworkBehaviour.RegisterRpcDelegate(typeof(OnlineBattleUnitTurn), kRpcRpcSetUserNormalAbility, new NetworkBehaviour.CmdDelegate(OnlineBattleUnitTurn.InvokeRpcRpcSetUserNormalAbility));
			kRpcRpcSetUnitTarget = 1386783221;
			NetworkBehaviour.RegisterRpcDelegate(typeof(OnlineBattleUnitTurn), kRpcRpcSetUnitTarget, new NetworkBehaviour.CmdDelegate(OnlineBattleUnitTurn.InvokeRpcRpcSetUnitTarget));
			kRpcRpcRemoteUnitPassiveAbilityTriggered = -1709392376;
			NetworkBehaviour.RegisterRpcDelegate(typeof(OnlineBattleUnitTurn), kRpcRpcRemoteUnitPassiveAbilityTriggered, new NetworkBehaviour.CmdDelegate(OnlineBattleUnitTurn.InvokeRpcRpcRemoteUnitPassiveAbilityTriggered));
			kRpcRpcRemoteUnitBurstGem = -2146683365;
			NetworkBehaviour.RegisterRpcDelegate(typeof(OnlineBattleUnitTurn), kRpcRpcRemoteUnitBurstGem, new NetworkBehaviour.CmdDelegate(OnlineBattleUnitTurn.InvokeRpcRpcRemoteUnitBurstGem));
			kRpcRpcComboCountChanged = -1148496879;
			NetworkBehaviour.RegisterRpcDelegate(typeof(OnlineBattleUnitTurn), kRpcRpcComboCountChanged, new NetworkBehaviour.CmdDelegate(OnlineBattleUnitTurn.InvokeRpcRpcComboCountChanged));
			kRpcRpcSetCountDownTime = -628454658;
			NetworkBehaviour.RegisterRpcDelegate(typeof(OnlineBattleUnitTurn), kRpcRpcSetCountDownTime, new NetworkBehaviour.CmdDelegate(OnlineBattleUnitTurn.InvokeRpcRpcSetCountDownTime));
			kRpcRpcForceStopController = 1086021191;
			NetworkBehaviour.RegisterRpcDelegate(typeof(OnlineBattleUnitTurn), kRpcRpcForceStopController, new NetworkBehaviour.CmdDelegate(OnlineBattleUnitTurn.InvokeRpcRpcForceStopController));
			NetworkCRC.RegisterBehaviour("OnlineBattleUnitTurn", 0);
		}

		/// <summary>
		/// With forceAll set, all three fields are written in bit order. Otherwise the dirty mask
		/// is written once, followed by each changed field in bit order: mask 5 writes the mask,
		/// then FinishedOnRemote, then FieldIsFirstTurn.
		/// </summary>
		public override bool OnSerialize(NetworkWriter writer, bool forceAll)
		{
			if (forceAll)
			{
				writer.Write(this.FinishedOnRemote);
				writer.WritePackedUInt64((ulong)this.UnitId);
				writer.Write(this.FieldIsFirstTurn);
				return true;
			}
			bool result = false;
			if ((base.syncVarDirtyBits & 1u) != 0u)
			{
				if (!result)
				{
					writer.WritePackedUInt32(base.syncVarDirtyBits);
					result = true;
				}
				writer.Write(this.FinishedOnRemote);
			}
			if ((base.syncVarDirtyBits & 2u) != 0u)
			{
				if (!result)
				{
					writer.WritePackedUInt32(base.syncVarDirtyBits);
					result = true;
				}
				writer.WritePackedUInt64((ulong)this.UnitId);
			}
			if ((base.syncVarDirtyBits & 4u) != 0u)
			{
				if (!result)
				{
					writer.WritePackedUInt32(base.syncVarDirtyBits);
					result = true;
				}
				writer.Write(this.FieldIsFirstTurn);
			}
			// With nothing dirty, a zero mask is still written and false is returned.
			if (!result)
			{
				writer.WritePackedUInt32(base.syncVarDirtyBits);
			}
			return result;
		}

		/// <summary>
		/// Mirrors OnSerialize: the initial state holds all three fields in order; later updates
		/// start with the dirty mask and then read only the flagged fields.
		/// </summary>
		public override void OnDeserialize(NetworkReader reader, bool initialState)
		{
			if (initialState)
			{
				this.FinishedOnRemote = reader.ReadBoolean();
				this.UnitId = (long)reader.ReadPackedUInt64();
				this.FieldIsFirstTurn = reader.ReadBoolean();
				return;
			}
			int dirtyBits = (int)reader.ReadPackedUInt32();
			if ((dirtyBits & 1) != 0)
			{
				this.FinishedOnRemote = reader.ReadBoolean();
			}
			if ((dirtyBits & 2) != 0)
			{
				this.UnitId = (long)reader.ReadPackedUInt64();
			}
			if ((dirtyBits & 4) != 0)
			{
				this.FieldIsFirstTurn = reader.ReadBoolean();
			}
		}
	}
}
