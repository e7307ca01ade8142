/*
 * Runs one player's side of a two-player online match over Unity's networking, with one instance
 * for each player on every peer. Start is a coroutine that waits on flags other code sets. It
 * waits for both players, registers the instance as Me or Opponent, and tells the network manager
 * it exists. Then the local player sends its equipped heroes to the server as a byte array, and
 * the server relays them to every client, where each client builds that player's formation. Combo
 * counts follow the same path: the owning client sends a command and the server broadcasts an RPC.
 * Each Call method writes its arguments in the order that the matching Invoke method reads them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Client;
using Assets.Scripts.Client.Audio;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.Battle;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using Scripts.Client.GamePlay.Battle.BattleFormation;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.Networking;

namespace SellaRo.Assets.Scripts.Client.Network {
    /// <summary>
    /// One instance exists per connected player on each peer, so code that branches on
    /// isLocalPlayer or hasAuthority chooses between "my player" and "the opponent as seen here".
    /// </summary>
    public class OnlinePlayer : NetworkBehaviour, IPlayer {
        public List<BattleUnit> Army = new List<BattleUnit>();

        /// <summary>
        /// Prefab cloned once per hero in CreateArmy; it must carry a HeroCard component.
        /// </summary>
        public HeroCard HeroCardPrefab;
        /// <summary>
        /// Cloned and spawned by CmdCreateBattleUnitTurn on the server.
        /// </summary>
        public OnlineBattleUnitTurn onlineBattleUnitTurnPrefab;
        /// <summary>
        /// Spawned by the server's local player in Start once PlayerCanCreateSyncData becomes true.
        /// </summary>
        public SyncData SyncDataPrefab;
        /// <summary>
        /// Spawned by the server's local player in Start after SyncData, once CanCreateTurnManager
        /// becomes true.
        /// </summary>
        public OnlineBattleUnitTurnManager BattleUnitTurnManagerPrefab;

        /// <summary>
        /// These three flags are the gates that Start polls each frame; Awake clears them, and only
        /// other code sets them to true.
        /// </summary>
        public bool PlayerCanCreateArmy;
        public bool PlayerCanCreateSyncData;
        public bool CanCreateTurnManager;
        /// <summary>
        /// Allows CmdComboAccumulated to be sent. RpcComboAccumulated clears it when a formation
        /// buff levels up, and OnTurnStarted sets it again when a local human unit's turn begins.
        /// </summary>
        private bool _canComboAccumulated;

        /// <summary>
        /// Key is the position index in the formation row (used as FrontRow[key] in CreateArmy),
        /// value is that hero's data; filled from the equipped set on the local peer and from the
        /// network on the others.
        /// </summary>
        public Dictionary<int, UserHeroData> FrontRowHeroes = new Dictionary<int, UserHeroData>();
        public Dictionary<int, UserHeroData> BackRowHeroes = new Dictionary<int, UserHeroData>();

        public BattleFormationBuff.BattleFormationType UsedFormationType { get; set; }

        /// <summary>
        /// Clears the gates before Start runs, so the coroutine always blocks until another
        /// component opens them.
        /// </summary>
        void Awake()
        {
            PlayerCanCreateArmy = false;
            PlayerCanCreateSyncData = false;
            CanCreateTurnManager = false;
        }

        private void OnDestroy()
        {
        }

        /// <summary>
        /// Each "yield return null" re-checks a gate once per frame, so the steps run in this
        /// order: both players ready, announce, create army, then, on the host only, SyncData and
        /// the turn manager.
        /// </summary>
        private System.Collections.IEnumerator Start()
        {
            _canComboAccumulated = true;
            TotalComboCount = 0;
            // Awaking for other client player instantiated.
            while (!MyNetworkManager.BothPlayerReady) {
                yield return null;
            }

            // Both the local and the remote instance subscribe. OnComboCountChanged filters on
            // hasAuthority, so only one instance per client reacts.
            GamePlayContext.Instance.ComboCountChanged += OnComboCountChanged;
            GamePlayContext.Instance.TurnStarted += OnTurnStarted;

            if (isLocalPlayer) {
                GamePlayContext.Instance.Me = this;
            } else {
                GamePlayContext.Instance.Opponent = this;
            }

            // IsServerPlayer is true when this instance belongs to the hosting player. On the
            // host, IsServer is true, so the local instance gives true and the remote one false.
            // On a client, IsServer is false, so the local instance gives false and the remote
            // one, the host's player, gives true.
            MyNetworkManager.Instance.client.Send((short)MyNetworkMsgs.MyMsgType.PlayerCreated,new MyNetworkMsgs.MsgPlayerCreated()
            {
                IsServerPlayer = MyNetworkManager.IsServer == isLocalPlayer,
                OnLocal = isLocalPlayer
            });
            
            //Sync player army
            while (!PlayerCanCreateArmy) {
                yield return null;
            }

            // Only the owning peer reads its own saved data; other peers learn this army through
            // RpcCreateArmy.
            if (isLocalPlayer) {
                var currentUsedSetIndex = ClientUserDataManager.Instance.UserData.EquippedSetIndex;
                // Fills both row dictionaries before SerializeEquippedArmy reads them.
                ClientUserDataManager.Instance.UserData.GetHeroesMapBySetIndex(currentUsedSetIndex, out FrontRowHeroes, out BackRowHeroes);
                UsedFormationType = ClientUserDataManager.Instance.UserData.UsedBattleFormationType;
                // On the host this runs CmdCreateArmy directly. On a client it is sent to the
                // server, which relays it to all clients through RpcCreateArmy.
                CallCmdCreateArmy(SerializeEquippedArmy());

                // Only the host spawns the shared objects, and only from its own player's
                // coroutine, so each one is spawned once.
                if (isServer) {
                    while (!PlayerCanCreateSyncData) {
                        yield return null;
                    }
                    // Initialize runs before Spawn, so the object is set up when it is spawned.
                    var syncData = Instantiate(SyncDataPrefab.gameObject);
                    syncData.GetComponent<SyncData>().Initialize();
                    NetworkServer.Spawn(syncData);
                    while (!CanCreateTurnManager) {
                        yield return null;
                    }
                    var turnManager = Instantiate(BattleUnitTurnManagerPrefab.gameObject);
                    NetworkServer.Spawn(turnManager);
                }
            }
        }

        public override void OnStartServer()
        {
        }

        public override void OnStartClient()
        {
        }

        /// <summary>
        /// Runs on every client for both player instances; hasAuthority keeps the command to the
        /// instance this client owns.
        /// </summary>
        private void OnComboCountChanged(GemLocation location, int newComboCount)
        {
            if (!hasAuthority) {
                return;
            }

            // A count of zero means the combo ended, so there is nothing to send.
            if (newComboCount == 0) {
                // Combo breaked, no attack
                return;
            }

            // While a buff level-up is pending, further combos are not counted until OnTurnStarted
            // reopens the gate.
            if (_canComboAccumulated) {
                CallCmdComboAccumulated();
            }
        }

        private void OnTurnStarted(IBattleUnitTurn turn, bool isFirstTurn, bool isNewWave)
        {
            // Reopens accumulation only when the turn belongs to a unit on this client's side and
            // that unit is not AI.
            if (turn.Unit.IsLocalPlayer && !turn.Unit.IsAI) {
                _canComboAccumulated = true;
            }
        }

        public void LogStatus(string methodName)
        {
            string status = string.Format("In {0} method, the isServer is {1}, " +
                                          "the isLocalPlayer is {2}, " +
                                          "the isClient is {3}", methodName, isServer, isLocalPlayer, isClient);
        }

        // Overridden functions
        public override void OnStartLocalPlayer()
        {
            // Lets other code reach this client's own player object through the network manager.
            MyNetworkManager.LocalPlayer = this;
            LogStatus("OnlinePlayer OnStartLocalPlayer");
        }

        // This is the command
        [Command]
        public void CmdCreateArmy(byte[] data)
        {
            // Runs on the server; the army bytes are forwarded unchanged to every client, the
            // host's own client included.
            LogStatus("CmdCreateArmy");
            CallRpcCreateArmy(data);
        }

        /// <summary>
        /// Server side: creates a turn object for a unit and gives client authority to the player
        /// object whose netId is playerId.
        /// </summary>
        [Command]
        public void CmdCreateBattleUnitTurn(long unitId, NetworkInstanceId playerId, bool isFirstTurn)
        {
            var turn = Instantiate(onlineBattleUnitTurnPrefab);
            // Both fields are set before the spawn, so the spawned object already holds them.
            turn.NetworkUnitId = unitId;
            turn.NetworkFieldIsFirstTurn = isFirstTurn;
            // FindLocalObject looks up the owning player's GameObject by netId, so that player's
            // connection gets authority over the turn.
            NetworkServer.SpawnWithClientAuthority(turn.gameObject, NetworkServer.FindLocalObject(playerId));
        }

        [Command]
        public void CmdTurnManagerProceed(bool firstTurn)
        {
            // Relays to all clients; RpcTurnManagerProceed then acts only on the host.
            CallRpcTurnManagerProceed(firstTurn);
        }

        [Command]
        public void CmdDestroyBattleUnitTurn(NetworkInstanceId netId)
        {
            // Unknown netIds and objects without an OnlineBattleUnitTurn are ignored, so this
            // command only destroys turn objects.
            var go = NetworkServer.FindLocalObject(netId);
            if (go == null || go.GetComponent<OnlineBattleUnitTurn>() == null) {
                return;
            }
            NetworkServer.Destroy(go);
        }

        // Client -> Server
        // ReSharper disable once UnusedMember.Local
        [Command] private void CmdComboAccumulated() {
            // Broadcasts the combo so that every client increments this player's TotalComboCount.
            CallRpcComboAccumulated();
        }

        // Server -> Client
        // This is the client RPC
        [ClientRpc]
        public void RpcCreateArmy(byte[] data)
        {
            // Runs on every client, including the host's own client, for the player whose army is
            // carried in data.
            InGameDebugManager.Instance.Append("RpcCreateArmy called on client");
            LogStatus("RpcCreateArmy");
            // Fills the row dictionaries and UsedFormationType from the bytes. The owning peer
            // overwrites them with the same values, and the other peer gets them for the first
            // time here.
            DeserializeEquippedArmy(data);

            // The owner's formation goes under the "my team" parent and the opponent's under the
            // enemy parent, so each client shows its own side in the same place.
            var armyParent = isLocalPlayer ? GamePlayContext.Instance.MyTeamFormationParent : GamePlayContext.Instance.EnemyTeamFormationParent;

            List<BattleUnit> allUnits;
            var battleFormation = CreateArmy(isLocalPlayer, armyParent.transform, out allUnits);
            GamePlayContext.Instance.OnOnlineModeArmyCreated(isLocalPlayer, this, battleFormation, allUnits);

            // The flags are worked out the same way as in the PlayerCreated message in Start.
            var msgPlayerCreatedArmy = new MyNetworkMsgs.MsgPlayerCreatedArmy()
            {
                IsServerPlayer = MyNetworkManager.IsServer == isLocalPlayer,
                OnLocal = isLocalPlayer
            };
            MyNetworkManager.Instance.client.Send((short)MyNetworkMsgs.MyMsgType.PlayerCreatedArmy, msgPlayerCreatedArmy);
        }

        [ClientRpc]
        public void RpcSetEverythingReady() {
            // Marks the shared context ready on every client when the server broadcasts it.
            GamePlayContext.Instance.NetworkSetupReady = true;
        }

        [ClientRpc]
        public void RpcTurnManagerProceed(bool firstTurn)
        {
            // Only the host advances the turn manager; on a client this RPC does nothing.
            if (isServer) {
                GamePlayContext.Instance.TurnManager.Proceed(firstTurn, false);
            }
        }

        [ClientRpc]
        public void RpcOnlineGameEnd(bool didWin) {
            // Each peer shows only its own result, so the RPC is handled only on the instance that
            // belongs to this client.
            if (!isLocalPlayer) {
                return;
            }

            // The first callback runs on Exit: it stops hosting, resets the network manager and
            // loads the title scene through the loading scene. The last callback switches the
            // music to the victory or defeat track.
            ScreenStack.Instance.PopupNoCloseButton(didWin ? "You win!" : "You lose!", "Exit", () =>
            {
                MyNetworkManager.Instance.StopHost();
                MyNetworkManager.Instance.Reset();
                LevelTransition.LoadLevel("TitleScene", "LoadingScene", new List<string>(), new List<string>(), 3000);
            },
                null,
                () =>
                {
                    if (didWin) {
                        MusicTrackPlayer.Instance.FadeoutAll(1f);
                        MusicTrackPlayer.Instance.FadeinMusic(MusicTrackPlayer.MusicGroup.GamePlay, "Victory1", 1f, false);
                    } else {
                        MusicTrackPlayer.Instance.FadeoutAll(1f);
                        MusicTrackPlayer.Instance.FadeinMusic(MusicTrackPlayer.MusicGroup.GamePlay, "Defeat", 1f, true);
                    }
                });

            (GamePlayContext.Instance.TurnManager as OnlineBattleUnitTurnManager).UnregisterDisconnectedHandler();
        }

        // Server -> Clients
        [ClientRpc] void RpcComboAccumulated() {
            // Each client increments the count for the player this instance represents, so both
            // clients keep both players' totals.
            TotalComboCount++;
            
            int newLevel, comboCountInCurrentLevel;
            // Works out from the new total whether the formation buff reached a new level, and
            // returns the level and the progress within it.
            var isBuffLevelUp = BattleFormationBuff.CheckBattleFormationBuffLevelUp(TotalComboCount, out newLevel, out comboCountInCurrentLevel);
            if (isBuffLevelUp) {
                // Blocks more combo commands until the next local human turn begins, through
                // OnTurnStarted.
                _canComboAccumulated = false;
                // The formation type is read from the context's player object for this side rather
                // than from this instance's own UsedFormationType.
                var buffType = isLocalPlayer ?
                    GamePlayContext.Instance.LocalPlayer.UsedFormationType :
                    GamePlayContext.Instance.Opponent.UsedFormationType;
                GamePlayContext.Instance.ActivateBattleFormationBuff(isLocalPlayer, buffType, newLevel);
            }

            // On a level-up it reports the level before the new one (newLevel - 1), otherwise
            // newLevel; for example, if the check gives newLevel 2 with a level-up, the event gets
            // 1.
            GamePlayContext.Instance.FirePlayerComboCountAccumulatedEvent(
                isLocalPlayer,
                isBuffLevelUp,
                isBuffLevelUp ? newLevel - 1 : newLevel,
                comboCountInCurrentLevel);
        }

        /// <summary>
        /// Byte layout: front count, then (int key, hero data) for each front entry; back count,
        /// then (int key, hero data) for each back entry; then the formation type as int.
        /// DeserializeEquippedArmy must read exactly this order.
        /// </summary>
        private byte[] SerializeEquippedArmy()
        {
            BinaryWriter writer = new BinaryWriter(new MemoryStream());

            writer.Write(FrontRowHeroes.Count);
            foreach (var kvp in FrontRowHeroes) {
                writer.Write(kvp.Key);
                kvp.Value.Serialize(writer);
            }

            writer.Write(BackRowHeroes.Count);
            foreach (var kvp in BackRowHeroes) {
                writer.Write(kvp.Key);
                kvp.Value.Serialize(writer);
            }

            writer.Write((int)UsedFormationType);

            // GetBuffer returns the stream's internal array without copying it, and the writer is
            // closed only after that.
            byte[] bytes = ((MemoryStream)writer.BaseStream).GetBuffer();
            writer.Close();

            return bytes;
        }

        /// <summary>
        /// Clears both rows first, so each call replaces the previous army instead of merging into
        /// it.
        /// </summary>
        private void DeserializeEquippedArmy(object data)
        {
            byte[] bytes = (byte[])data;
            FrontRowHeroes.Clear();
            BackRowHeroes.Clear();

            BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
            // Each count is read before its entries, matching the writer. A repeated key within
            // one row would make Add throw.
            int len = reader.ReadInt32();
            for (int i = 0; i < len; i++) {
                int key = reader.ReadInt32();
                var value = new UserHeroData();
                value.Deserialize(reader);
                FrontRowHeroes.Add(key, value);
            }

            len = reader.ReadInt32();
            for (int i = 0; i < len; i++) {
                int key = reader.ReadInt32();
                var value = new UserHeroData();
                value.Deserialize(reader);
                BackRowHeroes.Add(key, value);
            }

            // The formation type is the last field, so it can only be read after both rows.
            UsedFormationType = (BattleFormationBuff.BattleFormationType)reader.ReadInt32();
            reader.Close();
        }

        /// <summary>
        /// Builds one unit and card per hero, then loads a formation prefab that matches the row
        /// sizes and places each unit at the index given by its dictionary key. Returns the
        /// formation and fills allUnits with front-row units first, then back-row units.
        /// </summary>
        public BattleFormation CreateArmy(bool isLocalPlayer, Transform armyParent, out List<BattleUnit> allUnits)
        {
            allUnits = new List<BattleUnit>();
            var frontRowUnits = new Dictionary<int, BattleUnit>();
            var backRowUnits = new Dictionary<int, BattleUnit>();

            foreach (var row in FrontRowHeroes.Keys) {
                var newCard = Instantiate(HeroCardPrefab.gameObject);
                var card = newCard.GetComponent<HeroCard>();
                // The factory builds the battle unit on the new card object; card.Init is called
                // only after the unit's fields are set.
                var unit = HeroFactory.Instance.CreatePresetHeroCard(newCard, FrontRowHeroes[row], false);
                // Each unit gets a priority drawn from Random.Next over the whole non-negative int
                // range.
                unit.ActionPriority = global::Common.Assets.Scripts.Common.Random.Next(0, int.MaxValue, true); 
                unit.IsAI = false;
                unit.IsLocalPlayer = isLocalPlayer;
                // The unit Id is the hero's own id, not the row key.
                unit.Id = FrontRowHeroes[row].HeroId;

                // Kept by row key so that, once the formation exists, each unit can go to the
                // matching position.
                frontRowUnits.Add(row, unit);
                allUnits.Add(unit);

                card.Init(unit);
            }

            foreach (var row in BackRowHeroes.Keys) {
                var newCard = Instantiate(HeroCardPrefab.gameObject);
                var card = newCard.GetComponent<HeroCard>();
                var unit = HeroFactory.Instance.CreatePresetHeroCard(newCard, BackRowHeroes[row], false);
                unit.ActionPriority = global::Common.Assets.Scripts.Common.Random.Next(0, int.MaxValue, true); 
                unit.IsAI = false;
                unit.IsLocalPlayer = isLocalPlayer;
                unit.Id = BackRowHeroes[row].HeroId;
                backRowUnits.Add(row, unit);
                allUnits.Add(unit);

                card.Init(unit);
            }

            // The formation has to exist before any unit can be assigned, because the positions
            // come from its FrontRow and BackRow.
            var battleFormation = CreateBattleFormation(isLocalPlayer, frontRowUnits, backRowUnits);
            battleFormation.transform.SetParent(armyParent);
            // Resets the position to the parent's origin after parenting, so the formation sits
            // where the parent is.
            battleFormation.transform.localPosition = Vector3.zero;

            foreach (var row in frontRowUnits.Keys) {
                // Row keys are used directly as indexes into the formation's rows, so a key
                // outside the prefab's row range would fail here.
                var position = battleFormation.FrontRow[row];
                position.AssignBattleUnit(frontRowUnits[row]);
            }

            foreach (var row in backRowUnits.Keys) {
                var position = battleFormation.BackRow[row];
                position.AssignBattleUnit(backRowUnits[row]);
            }

            return battleFormation;
        }

        /// <summary>
        /// The prefab name is "My" or "Enemy" plus the layout name; for example, a local player
        /// with two heroes in each row loads
        /// "Common/Prefabs/BattleFormations/MyBattleFormationF2B2" from the GamePlay bundle.
        /// </summary>
        private BattleFormation CreateBattleFormation(bool localPlayer,
            Dictionary<int, BattleUnit> frontRowUnits,
            Dictionary<int, BattleUnit> backRowUnits)
        {
            if (localPlayer) {
                var formationName = "My" + GetTeamFormationPrefabName(frontRowUnits, backRowUnits);
                var newTeamFormation = ResourceManager.LoadAsset<Object>("GamePlay", "Common/Prefabs/BattleFormations/" + formationName);
                var teamFormationObj = (GameObject)Instantiate(newTeamFormation);
                return teamFormationObj.GetComponent<BattleFormation>();
            }

            var enemyFormationName = "Enemy" + GetTeamFormationPrefabName(frontRowUnits, backRowUnits);
            var newEnemyTeamFormation = ResourceManager.LoadAsset<Object>("GamePlay", "Common/Prefabs/BattleFormations/" + enemyFormationName);
            var enemyTeamFormationObj = (GameObject)Instantiate(newEnemyTeamFormation);
            return enemyTeamFormationObj.GetComponent<BattleFormation>();
        }

        private static string GetTeamFormationPrefabName(Dictionary<int, BattleUnit> frontRowUnits,
            Dictionary<int, BattleUnit> backRowUnits)
        {
            // F2B2 is chosen only when both rows hold exactly two units and every front key is
            // also a back key. Front {0,1} with back {0,1} gives F2B2. Front {0,2} with back {0,1}
            // leaves 2 after Except, so it gives F3B3, as does any other row size.
            if (frontRowUnits.Count == 2 &&
                backRowUnits.Count == 2 &&
                !frontRowUnits.Keys.Except(backRowUnits.Keys).Any()) {
                return "BattleFormationF2B2";
            }

            return "BattleFormationF3B3";
        }

        /// <summary>
        /// Set to 0 in Start and incremented only by RpcComboAccumulated.
        /// </summary>
        public int TotalComboCount { get; set; }



        #region called on server
        /// <summary>
        /// Ids that identify each command on the wire; the static constructor registers the same
        /// values. A Call method and its Invoke handler must use the same id.
        /// </summary>
        static private int kCmdCmdCreateArmy = -1865206707;
        static private int kCmdCmdCreateBattleUnitTurn = -81875031;
        static private int kCmdCmdTurnManagerProceed = 694001074;
        static private int kCmdCmdDestroyBattleUnitTurn = 1661626239;
        static private int kCmdCmdComboAccumulated = 1088267624;
        #endregion

        #region called on client
        /// <summary>
        /// Ids for the client RPCs, written by the CallRpc methods and registered with the Invoke
        /// handlers in the static constructor.
        /// </summary>
        static private int kRpcRpcCreateArmy = 293536931;
        static private int kRpcRpcSetEverythingReady = 1594536920;
        static private int kRpcRpcTurnManagerProceed = 943110152;
        static private int kRpcRpcOnlineGameEnd = 1994856844;             
        static private int kRpcRpcComboAccumulated = 717577534;             
        #endregion

        static private System.Action dbm;

        private void UNetVersion() { }

        // ReSharper disable once UnusedMember.Local
        protected static void InvokeCmdCmdCreateArmy(NetworkBehaviour obj, NetworkReader reader)
        {
            // Handlers run where a message arrives. Command handlers refuse to run unless the
            // server is active, and then read the arguments in the order the matching Call method
            // wrote them.
            if (!NetworkServer.active) {
                Debug.LogError("Command CmdCreateArmy called on client.");
                return;
            }
            ((OnlinePlayer)obj).CmdCreateArmy(reader.ReadBytesAndSize());
        }

        // ReSharper disable once UnusedMember.Local
        protected static void InvokeCmdCmdCreateBattleUnitTurn(NetworkBehaviour obj, NetworkReader reader)
        {
            // Reads packed ulong, netId, then bool, the order CallCmdCreateBattleUnitTurn writes
            // them; casting the ulong back to long gives the original unitId, negative values
            // included.
            if (!NetworkServer.active) {
                Debug.LogError("Command CmdCreateBattleUnitTurn called on client.");
                return;
            }
            ((OnlinePlayer)obj).CmdCreateBattleUnitTurn((long)reader.ReadPackedUInt64(), reader.ReadNetworkId(), reader.ReadBoolean());
        }

        // ReSharper disable once UnusedMember.Local
        protected static void InvokeCmdCmdTurnManagerProceed(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active) {
                Debug.LogError("Command CmdTurnManagerProceed called on client.");
                return;
            }
            ((OnlinePlayer)obj).CmdTurnManagerProceed(reader.ReadBoolean());
        }

        // ReSharper disable once UnusedMember.Local
        protected static void InvokeCmdCmdDestroyBattleUnitTurn(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active) {
                Debug.LogError("Command CmdDestroyBattleUnitTurn called on client.");
                return;
            }
            ((OnlinePlayer)obj).CmdDestroyBattleUnitTurn(reader.ReadNetworkId());
        }

        // ReSharper disable once UnusedMember.Local
        protected static void InvokeCmdCmdComboAccumulated(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active) {
                Debug.LogError("Command CmdComboAccumulated called on client.");
                return;
            }
            ((OnlinePlayer)obj).CmdComboAccumulated();
        }

        // ReSharper disable once UnusedMember.Local
        protected static void InvokeRpcRpcCreateArmy(NetworkBehaviour obj, NetworkReader reader)
        {
            // RPC handlers refuse to run unless a client is active; this one reads the
            // length-prefixed army bytes written by WriteBytesFull.
            if (!NetworkClient.active) {
                Debug.LogError("RPC RpcCreateArmy called on server.");
                return;
            }
            ((OnlinePlayer)obj).RpcCreateArmy(reader.ReadBytesAndSize());
        }

        // ReSharper disable once UnusedMember.Local
        protected static void InvokeRpcRpcSetEverythingReady(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active) {
                Debug.LogError("RPC RpcSetEverythingReady called on server.");
                return;
            }
            ((OnlinePlayer)obj).RpcSetEverythingReady();
        }
                                
        // ReSharper disable once UnusedMember.Local
        protected static void InvokeRpcRpcTurnManagerProceed(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active) {
                Debug.LogError("RPC RpcTurnManagerProceed called on server.");
                return;
            }
            ((OnlinePlayer)obj).RpcTurnManagerProceed(reader.ReadBoolean());
        }

        // ReSharper disable once UnusedMember.Local
        protected static void InvokeRpcRpcOnlineGameEnd(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active) {
                Debug.LogError("RPC RpcOnlineGameEnd called on server.");
                return;
            }
            ((OnlinePlayer)obj).RpcOnlineGameEnd(reader.ReadBoolean());
        }
        
        // ReSharper disable once UnusedMember.Local
        protected static void InvokeRpcRpcComboAccumulated(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active) {
                Debug.LogError("RPC RpcComboAccumulated called on server.");
                return;
            }
            ((OnlinePlayer)obj).RpcComboAccumulated();
        }
        
        /// <summary>
        /// Commands can only be sent from a client. On the host (isServer) the command runs in
        /// place with no message. Otherwise it is serialized and sent to the server.
        /// </summary>
        public void CallCmdCreateArmy(byte[] data)
        {
            if (!NetworkClient.active) {
                Debug.LogError("Command function CmdCreateArmy called on server.");
                return;
            }

            if (isServer) {
                CmdCreateArmy(data);
                return;
            }

            NetworkWriter writer = new NetworkWriter();
            // Message order: a zero short first, then the message type, command id and this
            // object's netId, then the arguments. The Invoke handler skips the header and reads
            // the arguments in the same order.
            writer.Write((short)0);
            writer.Write(MsgType.Command);
            writer.WritePackedUInt32((uint)kCmdCmdCreateArmy);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            writer.WriteBytesFull(data);
            SendCommandInternal(writer, 0, "CmdCreateArmy");
        }

        public void CallCmdCreateBattleUnitTurn(long unitId, NetworkInstanceId playerId, bool isFirstTurn)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdCreateBattleUnitTurn called on server.");
                return;
            }

            if (isServer)
            {
                CmdCreateBattleUnitTurn(unitId, playerId, isFirstTurn);
                return;
            }

            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write(MsgType.Command);
            writer.WritePackedUInt32((uint)kCmdCmdCreateBattleUnitTurn);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            // The long is cast to ulong for packing; InvokeCmdCmdCreateBattleUnitTurn casts it
            // back.
            writer.WritePackedUInt64((ulong)unitId);
            writer.Write(playerId);
            writer.Write(isFirstTurn);
            SendCommandInternal(writer, 0, "CmdCreateBattleUnitTurn");
        }

        public void CallCmdTurnManagerProceed(bool firstTurn)
        {
            if (!NetworkClient.active) {
                Debug.LogError("Command function CmdTurnManagerProceed called on server.");
                return;
            }

            if (isServer) {
                CmdTurnManagerProceed(firstTurn);
                return;
            }

            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write(MsgType.Command);
            writer.WritePackedUInt32((uint)kCmdCmdTurnManagerProceed);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            writer.Write(firstTurn);
            SendCommandInternal(writer, 0, "CmdTurnManagerProceed");
        }

        public void CallCmdDestroyBattleUnitTurn(NetworkInstanceId netId)
        {
            if (!NetworkClient.active) {
                Debug.LogError("Command function CmdDestroyBattleUnitTurn called on server.");
                return;
            }

            if (isServer) {
                CmdDestroyBattleUnitTurn(netId);
                return;
            }

            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write(MsgType.Command);
            writer.WritePackedUInt32((uint)kCmdCmdDestroyBattleUnitTurn);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            writer.Write(netId);
            SendCommandInternal(writer, 0, "CmdDestroyBattleUnitTurn");
        }

        public void CallCmdComboAccumulated()
        {
            if (!NetworkClient.active) {
                Debug.LogError("Command function CmdComboAccumulated called on server.");
                return;
            }

            if (isServer) {
                CmdComboAccumulated();
                return;
            }

            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write(MsgType.Command);
            writer.WritePackedUInt32((uint)kCmdCmdComboAccumulated);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            SendCommandInternal(writer, 0, "CmdComboAccumulated");
        }

        /// <summary>
        /// RPCs can only be sent by an active server. Unlike commands there is no local shortcut,
        /// so the host's own client also receives the RPC through the network.
        /// </summary>
        public void CallRpcCreateArmy(byte[] data)
        {
            if (!NetworkServer.active) {
                Debug.LogError("RPC Function RpcCreateArmy called on client.");
                return;
            }

            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write(MsgType.Rpc);
            writer.WritePackedUInt32((uint)kRpcRpcCreateArmy);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            // Written with a length prefix so that ReadBytesAndSize in InvokeRpcRpcCreateArmy gets
            // back the same array.
            writer.WriteBytesFull(data);
            SendRPCInternal(writer, 0, "RpcCreateArmy");
        }

        public void CallRpcSetEverythingReady()
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcSetEverythingReady called on client.");
                return;
            }

            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write(MsgType.Rpc);
            writer.WritePackedUInt32((uint)kRpcRpcSetEverythingReady);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            SendRPCInternal(writer, 0, "RpcSetEverythingReady");
        }

        public void CallRpcTurnManagerProceed(bool firstTurn)
        {
            if (!NetworkServer.active) {
                Debug.LogError("RPC Function RpcTurnManagerProceed called on client.");
                return;
            }

            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write(MsgType.Rpc);
            writer.WritePackedUInt32((uint)kRpcRpcTurnManagerProceed);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            writer.Write(firstTurn);
            SendRPCInternal(writer, 0, "RpcTurnManagerProceed");
        }
        
        public void CallRpcOnlineGameEnd(bool didWin)
        {
            if (!NetworkServer.active) {
                Debug.LogError("RPC Function RpcOnlineGameEnd called on client.");
                return;
            }

            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write(MsgType.Rpc);
            writer.WritePackedUInt32((uint)kRpcRpcOnlineGameEnd);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            writer.Write(didWin);
            SendRPCInternal(writer, 0, "RpcOnlineGameEnd");
        }

        public void CallRpcComboAccumulated()
        {
            if (!NetworkServer.active) {
                Debug.LogError("RPC Function RpcComboAccumulated called on client.");
                return;
            }

            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write(MsgType.Rpc);
            writer.WritePackedUInt32((uint)kRpcRpcComboAccumulated);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            SendRPCInternal(writer, 0, "RpcComboAccumulated");
        }

        /// <summary>
        /// Runs once per type before first use; it links each id to its Invoke handler so that
        /// incoming messages can be dispatched to this behaviour.
        /// </summary>
        static OnlinePlayer()
        {
            kCmdCmdCreateArmy = -1865206707;
            NetworkBehaviour.RegisterCommandDelegate(typeof(OnlinePlayer),
                kCmdCmdCreateArmy, InvokeCmdCmdCreateArmy);
          
            kCmdCmdCreateBattleUnitTurn = -81875031;
            NetworkBehaviour.RegisterCommandDelegate(typeof(SellaRo.Assets.Scripts.Client.Network.OnlinePlayer),
                kCmdCmdCreateBattleUnitTurn, InvokeCmdCmdCreateBattleUnitTurn);
          
            kCmdCmdTurnManagerProceed = 694001074;
            NetworkBehaviour.RegisterCommandDelegate(typeof(SellaRo.Assets.Scripts.Client.Network.OnlinePlayer),
                kCmdCmdTurnManagerProceed, InvokeCmdCmdTurnManagerProceed);
          
            kCmdCmdDestroyBattleUnitTurn = 1661626239;
            NetworkBehaviour.RegisterCommandDelegate(typeof(SellaRo.Assets.Scripts.Client.Network.OnlinePlayer),
                kCmdCmdDestroyBattleUnitTurn, InvokeCmdCmdDestroyBattleUnitTurn);
          
            kCmdCmdComboAccumulated = 1088267624;
            NetworkBehaviour.RegisterCommandDelegate(typeof(SellaRo.Assets.Scripts.Client.Network.OnlinePlayer),
                kCmdCmdComboAccumulated, InvokeCmdCmdComboAccumulated);
          
            kRpcRpcCreateArmy = 293536931;
            NetworkBehaviour.RegisterRpcDelegate(typeof(OnlinePlayer),
                kRpcRpcCreateArmy, InvokeRpcRpcCreateArmy);
            
            kRpcRpcSetEverythingReady = 1594536920;
            NetworkBehaviour.RegisterRpcDelegate(typeof(OnlinePlayer),
                kRpcRpcSetEverythingReady, InvokeRpcRpcSetEverythingReady);
            
            kRpcRpcTurnManagerProceed = 943110152;
            NetworkBehaviour.RegisterRpcDelegate(typeof(SellaRo.Assets.Scripts.Client.Network.OnlinePlayer),
                kRpcRpcTurnManagerProceed, InvokeRpcRpcTurnManagerProceed);
            
            kRpcRpcOnlineGameEnd = 1994856844;
            NetworkBehaviour.RegisterRpcDelegate(typeof(SellaRo.Assets.Scripts.Client.Network.OnlinePlayer),
                kRpcRpcOnlineGameEnd, InvokeRpcRpcOnlineGameEnd);
            
            kRpcRpcComboAccumulated = 717577534;
            NetworkBehaviour.RegisterRpcDelegate(typeof(SellaRo.Assets.Scripts.Client.Network.OnlinePlayer),
                kRpcRpcComboAccumulated, InvokeRpcRpcComboAccumulated);
            // Registers the behaviour name for the library's check that both peers have matching
            // network scripts.
            NetworkCRC.RegisterBehaviour("OnlinePlayer", 0);
        }

        /// <summary>
        /// Returning false means this behaviour adds no state of its own to object sync; all of its
        /// data travels through the commands and RPCs above.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return false;
        }


        /// <summary>
        /// Reads nothing, which matches OnSerialize writing nothing.
        /// </summary>
        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
        }

    }
}
