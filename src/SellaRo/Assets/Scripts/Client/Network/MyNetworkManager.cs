/*
 * Extends the UNET NetworkManager to pair two players through Unity matchmaking and then run a
 * staged setup handshake. CreateOrJoinMatch lists matches and joins the first one with a free
 * slot, or else creates and hosts a new two-player match. Once the server has two connections, it
 * changes to the online gameplay scene and broadcasts ConnectionConstructed. After that, player
 * objects, armies, sync data and turn managers are built in turn. Each peer reports every stage to
 * the server, and the server answers all clients with the next "can create" message once every
 * flag for that stage is set, ending with NetworkSetupReady. Reset clears all flags, counters and
 * connection lists so a new session starts from scratch.
 */
using System;
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.GamePlay;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.SceneManagement;

namespace SellaRo.Assets.Scripts.Client.Network
{
    public class MyNetworkManager : NetworkManager
    {
        /// <summary>
        /// Raised on each peer when the server's NetworkSetupReady message arrives, after
        /// GamePlayContext has been flagged.
        /// </summary>
        public event Action NetworkSetupReady;
        /// <summary>
        /// Raised on each peer when the server's ConnectionConstructed message arrives, which the
        /// server sends after its scene change.
        /// </summary>
        public event Action ConnectionConstructed;

        public const ulong UNetId = 0;
        public const string MatchMakingBaseUri = "https://ap1-mm.unet.unity3d.com";
        /// <summary>
        /// Written to networkPort by Reset.
        /// </summary>
        public const int NetworkPort = 1234;

        /// <summary>
        /// Only the first page of ListMatches results, up to this many matches, is searched for a
        /// free slot.
        /// </summary>
        public const int MatchResultPageSize = 10;

        /// <summary>
        /// Size of created matches, and also the number of connections and ready players the server
        /// waits for.
        /// </summary>
        public const int DefaultMatchSize = 2;

        /// <summary>
        /// The server adds every connection here, and the list is emptied only by Reset. Reaching
        /// DefaultMatchSize entries triggers the scene change.
        /// </summary>
        private readonly List<NetworkConnection> _serverConnections = new List<NetworkConnection>();
        private readonly List<NetworkConnection> _clientConnections = new List<NetworkConnection>();

        /// <summary>
        /// Player-object stage flags: which player was created (the server's or the client's), and
        /// on which side (local or remote). The server moves to the army stage only when all four
        /// are set.
        /// </summary>
        private bool _serverPlayerCreatedOnLocal;
        private bool _serverPlayerCreatedOnRemote;
        private bool _clientPlayerCreatedOnLocal;
        private bool _clientPlayerCreatedOnRemote;

        /// <summary>
        /// The same four-flag pattern, gating the sync-data stage.
        /// </summary>
        private bool _serverPlayerArmyCreatedOnLocal;
        private bool _serverPlayerArmyCreatedOnRemote;
        private bool _clientPlayerArmyCreatedOnLocal;
        private bool _clientPlayerArmyCreatedOnRemote;

        /// <summary>
        /// The sync-data and turn-manager stages need only one flag per side.
        /// </summary>
        private bool _syncDataCreatedOnServer;
        private bool _syncDataCreatedOnClient;

        private bool _turnManagerCreatedOnServer;
        private bool _turnManagerCreatedOnClient;

        /// <summary>
        /// Counts OnServerReady calls; reaching DefaultMatchSize sets BothPlayerReady.
        /// </summary>
        private int _readyPlayerCount;
        private const string OnlineSceneName = "OnlineGameplay";

        /// <summary>
        /// On the server this becomes true when both connections are ready. On a pure client it
        /// becomes true after the scene change.
        /// </summary>
        public static bool BothPlayerReady { get; private set; }

        /// <summary>
        /// Must be assigned before the server's "can create" messages arrive, because those
        /// handlers write to it without a null check.
        /// </summary>
        public static OnlinePlayer LocalPlayer { get; set; }

        /// <summary>
        /// Set in OnStartServer, so on a host even the local client code sees true.
        /// </summary>
        public static bool IsServer { get; private set; }

        /// <summary>
        /// Cast of the base singleton with "as", giving null if the singleton is not a
        /// MyNetworkManager.
        /// </summary>
        public static MyNetworkManager Instance
        {
            get { return singleton as MyNetworkManager; }
        }


        private void Start()
        {
            // Starts the first session from cleared state and the configured port.
            Reset();
            InGameDebugManager.Instance.Append("cloudProjectId is " + Application.cloudProjectId);
            InGameDebugManager.Instance.Append("source id is " + Utility.GetSourceID().ToString());
        }

        /// <summary>
        /// Emptying onlineScene stops the base manager from switching scenes by itself. The switch
        /// is made explicitly in OnServerConnect instead.
        /// </summary>
        public void Reset()
        {
            onlineScene = string.Empty;
            IsServer = false;
            BothPlayerReady = false;
            LocalPlayer = null;

            _serverPlayerCreatedOnLocal = false;
            _serverPlayerCreatedOnRemote = false;
            _clientPlayerCreatedOnLocal = false;
            _clientPlayerCreatedOnRemote = false;

            _serverPlayerArmyCreatedOnLocal = false;
            _serverPlayerArmyCreatedOnRemote = false;
            _clientPlayerArmyCreatedOnLocal = false;
            _clientPlayerArmyCreatedOnRemote = false;

            _syncDataCreatedOnServer = false;
            _syncDataCreatedOnClient = false;

            _turnManagerCreatedOnServer = false;
            _turnManagerCreatedOnClient = false;

            _readyPlayerCount = 0;

            _serverConnections.Clear();
            _clientConnections.Clear();

            networkPort = NetworkPort;
        }

        /// <summary>
        /// All results arrive through the optional callbacks. A join runs StartClient and then
        /// onMatchJoined, a create runs StartHost and then onMatchCreated, and any matchmaker
        /// failure calls onError with its extended info.
        /// </summary>
        public void CreateOrJoinMatch(Action<MatchInfo> onMatchCreated, Action<MatchInfo> onMatchJoined, Action<string> onError)
        {
            // match maker is an automatically enabled component that will be ready to use
            // after NetworkManager.StartMatchMaker is called
            StartMatchMaker();
            // The matchmaker must point at this base address before any request is sent.
            matchMaker.baseUri = new System.Uri(MatchMakingBaseUri);
            //first list the matches, and try to find a match to join
            matchMaker.ListMatches(0, MatchResultPageSize, string.Empty, true, 0, 0,
                (success, extendedInfo, listedMatches) =>
                {
                    // ListMatches was called for page 0 with no name filter, private matches
                    // filtered out, and Elo and request domain 0.
                    if (success)
                    {
                        // The predicate keeps only matches with a free slot. For example, maxSize
                        // 2 with currentSize 1 passes, while 2 with 2 does not.
                        var firstListedMatch = listedMatches.MyFirstOrDefault(m => m.maxSize > m.currentSize);
                        // With no open match found, this peer creates a new match and becomes its
                        // host.
                        if (firstListedMatch == null)
                        {
                            CreateMatch(onMatchCreated, onError);
                        }
                        else
                        {
                            // The listed match's name and size are copied into the manager before
                            // joining.
                            matchName = firstListedMatch.name;
                            matchSize = (uint)firstListedMatch.maxSize;
                            matchMaker.JoinMatch(firstListedMatch.networkId, string.Empty, string.Empty, string.Empty, 0, 0,
                                (joinSuccess, joinExtendedInfo, joinMatchInfo) =>
                                {
                                    if (joinSuccess)
                                    {
                                        // The match's access token is stored against its network
                                        // id before StartClient connects with the joined match
                                        // info.
                                        Utility.SetAccessTokenForNetwork(joinMatchInfo.networkId,
                                            new NetworkAccessToken(joinMatchInfo.accessToken.array));
                                        StartClient(joinMatchInfo);
                                        if (onMatchJoined != null)
                                        {
                                            onMatchJoined(joinMatchInfo);
                                        }
                                    }
                                    else
                                    {
                                        if (onError != null)
                                        {
                                            onError("Join Match Failed: " + joinExtendedInfo);

                                        }
                                    }
                                });
                        }
                    }
                    else
                    {
                        if (onError != null)
                        {
                            onError("List Match Failed: " + extendedInfo);

                        }
                    }
                });
        }

        /// <summary>
        /// Creates an advertised match of DefaultMatchSize with no password, and on success hosts
        /// it, so this peer runs both the server and a local client.
        /// </summary>
        private void CreateMatch(Action<MatchInfo> onMatchCreated, Action<string> onError)
        {
            // UTC ticks make each new match name distinct from the others this peer creates.
            string newMatchName = "Match " + DateTime.UtcNow.Ticks.ToString();
            matchMaker.CreateMatch(newMatchName, DefaultMatchSize, true, string.Empty, string.Empty,
                string.Empty, 0, 0, (success, extendedInfo, createdMatchInfo) =>
                {
                    if (success)
                    {
                        Utility.SetAccessTokenForNetwork(createdMatchInfo.networkId,
                            new NetworkAccessToken(createdMatchInfo.accessToken.array));
                        // StartHost leads to OnStartServer, which sets IsServer for this peer.
                        StartHost(createdMatchInfo);
                        if (onMatchCreated != null)
                        {
                            onMatchCreated(createdMatchInfo);
                        }
                    }
                    else
                    {
                        if (onError != null)
                        {
                            onError("Create Match Failed: " + extendedInfo);
                        }
                    }
                });
        }

        /// <summary>
        /// Runs on the hosting peer. It resets the ready count and registers handlers for the stage
        /// reports that clients send and for the battle-end message.
        /// </summary>
        public override void OnStartServer()
        {
            _readyPlayerCount = 0;
            BothPlayerReady = false;
            IsServer = true;
            NetworkServer.RegisterHandler((short)MyNetworkMsgs.MyMsgType.PlayerCreated, OnPlayerCreated);
            NetworkServer.RegisterHandler((short)MyNetworkMsgs.MyMsgType.PlayerCreatedArmy, OnPlayerCreatedArmy);
            NetworkServer.RegisterHandler((short)MyNetworkMsgs.MyMsgType.PlayerCreatedSyncData, OnPlayerCreatedSyncData);
            NetworkServer.RegisterHandler((short)MyNetworkMsgs.MyMsgType.PlayerCreatedTurnManager, OnPlayerCreatedTurnManager);
            NetworkServer.RegisterHandler((short)MyNetworkMsgs.MyMsgType.OnlineBattleEnd, OnOnlineBattleEnd);
        }

        /// <summary>
        /// Runs on every client, including a host's local one, and registers the server-to-client
        /// stage messages.
        /// </summary>
        public override void OnStartClient(NetworkClient client)
        {
            client.RegisterHandler((short)MyNetworkMsgs.MyMsgType.PlayerCanCreateArmy, OnPlayerCanCreateArmy);
            client.RegisterHandler((short)MyNetworkMsgs.MyMsgType.PlayerCanCreateSyncData, OnPlayerCanCreateSyncData);
            client.RegisterHandler((short)MyNetworkMsgs.MyMsgType.PlayerCanCreateTurnManager, OnPlayerCanCreateTurnManager);
            client.RegisterHandler((short)MyNetworkMsgs.MyMsgType.NetworkSetupReady, OnNetworkSetupReady);
            client.RegisterHandler((short)MyNetworkMsgs.MyMsgType.ConnectionConstructed, OnConnectionConstructed);
        }

        public override void OnClientConnect(NetworkConnection conn)
        {
            _clientConnections.Add(conn);
        }

        public override void OnServerConnect(NetworkConnection conn)
        {
            _serverConnections.Add(conn);
            // The second connection triggers the scene change for all connected clients.
            if (_serverConnections.Count == DefaultMatchSize)
            {
                ServerChangeScene(OnlineSceneName);
            }
        }


        public override void OnServerReady(NetworkConnection conn)
        {
            // The base call marks the connection ready before it is counted.
            base.OnServerReady(conn);
            _readyPlayerCount++;
            // The equality check makes BothPlayerReady true exactly when the second connection
            // becomes ready.
            if (_readyPlayerCount == DefaultMatchSize)
            {
                BothPlayerReady = true;
            }
        }

        public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            base.OnServerAddPlayer(conn, playerControllerId);
        }

        public override void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
        {
            base.OnServerRemovePlayer(conn, player);
        }

        public override void OnServerDisconnect(NetworkConnection conn)
        {
            // Reports whether the dropped connection's id equals this manager's own client
            // connection id.
            GamePlayContext.Instance.FireOnlineModeClientDisconnected(client.connection.connectionId == conn.connectionId);
        }

        public override void OnClientDisconnect(NetworkConnection conn)
        {
            // Only non-server peers report here; the host reports through OnServerDisconnect.
            if (!IsServer)
            {
                GamePlayContext.Instance.FireOnlineModeClientDisconnected(client.connection.connectionId == conn.connectionId);
            }
        }

        public override void OnServerSceneChanged(string sceneName)
        {
            base.OnServerSceneChanged(sceneName);
            // Every client's OnConnectionConstructed handler receives this and raises
            // ConnectionConstructed.
            NetworkServer.SendToAll((short)MyNetworkMsgs.MyMsgType.ConnectionConstructed, new EmptyMessage());

        }

        //has to be called on all clients
        public override void OnClientSceneChanged(NetworkConnection conn)
        {
            // A pure client never runs OnServerReady, so it marks itself ready after its scene
            // change. On a host the flag comes from OnServerReady.
            base.OnClientSceneChanged(conn);

            if (!IsServer)
            {
                BothPlayerReady = true;
            }
        }

        /// <summary>
        /// Each report sets one of four flags from the message's IsServerPlayer and OnLocal. For
        /// example, a report with true and false sets _serverPlayerCreatedOnRemote. Duplicate
        /// reports only set a flag again, and any report after all four are set sends
        /// PlayerCanCreateArmy once more.
        /// </summary>
        private void OnPlayerCreated(NetworkMessage netmsg)
        {
            var msgPlayerCreated = netmsg.ReadMessage<MyNetworkMsgs.MsgPlayerCreated>();
            if (msgPlayerCreated.IsServerPlayer)
            {
                if (msgPlayerCreated.OnLocal)
                {
                    _serverPlayerCreatedOnLocal = true;
                }
                else
                {
                    _serverPlayerCreatedOnRemote = true;
                }
            }
            else
            {
                if (msgPlayerCreated.OnLocal)
                {
                    _clientPlayerCreatedOnLocal = true;
                }
                else
                {
                    _clientPlayerCreatedOnRemote = true;
                }
            }
            
            // All four combinations must have been reported, one per player on each side.
            if (_serverPlayerCreatedOnLocal && _serverPlayerCreatedOnRemote
                && _clientPlayerCreatedOnLocal && _clientPlayerCreatedOnRemote)
            {
                InGameDebugManager.Instance.Append("All player objects are created! Now the players can create army!");
                NetworkServer.SendToAll((short)MyNetworkMsgs.MyMsgType.PlayerCanCreateArmy, new MyNetworkMsgs.MsgPlayerCanCreateArmy());
            }
        }

        /// <summary>
        /// Same four-flag scheme as OnPlayerCreated, applied to armies. Completing it broadcasts
        /// PlayerCanCreateSyncData.
        /// </summary>
        private void OnPlayerCreatedArmy(NetworkMessage netmsg)
        {
            var msgPlayerCreatedArmy = netmsg.ReadMessage<MyNetworkMsgs.MsgPlayerCreatedArmy>();
            if (msgPlayerCreatedArmy.IsServerPlayer)
            {
                if (msgPlayerCreatedArmy.OnLocal)
                {
                    _serverPlayerArmyCreatedOnLocal = true;
                }
                else
                {
                    _serverPlayerArmyCreatedOnRemote = true;
                }
            }
            else
            {
                if (msgPlayerCreatedArmy.OnLocal)
                {
                    _clientPlayerArmyCreatedOnLocal = true;
                }
                else
                {
                    _clientPlayerArmyCreatedOnRemote = true;
                }
            }
            
            if (_serverPlayerArmyCreatedOnLocal && _serverPlayerArmyCreatedOnRemote
                && _clientPlayerArmyCreatedOnLocal && _clientPlayerArmyCreatedOnRemote)
            {
                InGameDebugManager.Instance.Append("All player army are created! Now the players can create sync data!");
                NetworkServer.SendToAll((short)MyNetworkMsgs.MyMsgType.PlayerCanCreateSyncData,
                    new MyNetworkMsgs.MsgPlayerCanCreateSyncData());
            }
        }

        /// <summary>
        /// One flag per side, chosen by IsOnServer. When both are set, every client is told it can
        /// create its turn manager.
        /// </summary>
        private void OnPlayerCreatedSyncData(NetworkMessage netmsg)
        {
            var msgPlayerCreatedSyncData = netmsg.ReadMessage<MyNetworkMsgs.MsgPlayerCreatedSyncData>();
            if (msgPlayerCreatedSyncData.IsOnServer)
            {
                _syncDataCreatedOnServer = true;
            }
            else
            {
                _syncDataCreatedOnClient = true;
            }

            if (_syncDataCreatedOnServer && _syncDataCreatedOnClient)
            {
                InGameDebugManager.Instance.Append("Sync Data created on both side! Now the player can create battle unit turn manager");
                NetworkServer.SendToAll((short)MyNetworkMsgs.MyMsgType.PlayerCanCreateTurnManager,
                    new MyNetworkMsgs.MsgPlayerCanCreateTurnManager());
            }
        }

        /// <summary>
        /// The last stage: once both sides report a turn manager, NetworkSetupReady is broadcast
        /// and gameplay can begin.
        /// </summary>
        private void OnPlayerCreatedTurnManager(NetworkMessage netmsg)
        {
            var msgPlayerCreatedTurnManager = netmsg.ReadMessage<MyNetworkMsgs.MsgPlayerCreatedTurnManager>();
            if (msgPlayerCreatedTurnManager.IsOnServer)
            {
                _turnManagerCreatedOnServer = true;
            }
            else
            {
                _turnManagerCreatedOnClient = true;
            }

            if (_turnManagerCreatedOnServer && _turnManagerCreatedOnClient)
            {
                InGameDebugManager.Instance.Append(
                    "Online Battle Unit Turn Manager created on both side! Now the game play can start!");
                NetworkServer.SendToAll((short)MyNetworkMsgs.MyMsgType.NetworkSetupReady,
                    new MyNetworkMsgs.MsgNetworkSetupReady());
            }
        }

        /// <summary>
        /// Resolves the winner and loser ids to server-side objects and sends each player the
        /// game-end RPC.
        /// </summary>
        private void OnOnlineBattleEnd(NetworkMessage netmsg)
        {
            var msgOnlineBattleEnd = netmsg.ReadMessage<MyNetworkMsgs.MsgOnlineBattleEnd>();

            var winnerObject = NetworkServer.FindLocalObject(msgOnlineBattleEnd.WinnerPlayerNetId);
            var loserObject = NetworkServer.FindLocalObject(msgOnlineBattleEnd.LoserPlayerNetId);
            // The message is ignored if either id is unknown to the server or both ids name the
            // same object.
            if (winnerObject == null || loserObject == null || winnerObject == loserObject)
            {
                return;
            }

            var winnerPlayer = winnerObject.GetComponent<OnlinePlayer>();
            var loserPlayer = loserObject.GetComponent<OnlinePlayer>();
            // Both objects must carry an OnlinePlayer component, or nothing is sent.
            if (winnerPlayer == null || loserPlayer == null)
            {
                return;
            }

            // The winner receives true and the loser false.
            winnerPlayer.CallRpcOnlineGameEnd(true);
            loserPlayer.CallRpcOnlineGameEnd(false);
        }

        /// <summary>
        /// Client side of the army gate; LocalPlayer must already be set.
        /// </summary>
        private void OnPlayerCanCreateArmy(NetworkMessage netmsg)
        {
            LocalPlayer.PlayerCanCreateArmy = true;
        }

        private void OnPlayerCanCreateSyncData(NetworkMessage netmsg)
        {
            LocalPlayer.PlayerCanCreateSyncData = true;
        }

        private void OnPlayerCanCreateTurnManager(NetworkMessage netmsg)
        {
            LocalPlayer.CanCreateTurnManager = true;
        }

        private void OnNetworkSetupReady(NetworkMessage netmsg)
        {
            // The context flag is set before the event is raised, so subscribers already see it.
            GamePlayContext.Instance.NetworkSetupReady = true;
            if (NetworkSetupReady != null)
            {
                NetworkSetupReady();
            }
        }

        private void OnConnectionConstructed(NetworkMessage netmsg)
        {
            if (ConnectionConstructed != null)
            {
                ConnectionConstructed();
            }
        }
    }
}
