// Networking stand-in (replaces UNet, UnityEngine.Networking): NetworkServer and NetworkClient over an in-process loopback (a host and its own client; no transport to other machines).
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public static class NetworkServer
	{
		private static readonly Dictionary<short, NetworkMessageDelegate> s_Handlers = new Dictionary<short, NetworkMessageDelegate>();
		private static readonly Dictionary<NetworkInstanceId, NetworkIdentity> s_Objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
		private static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
		private static NetworkConnection s_LocalConnection;
		private static uint s_NextNetId = 1;

		public static bool active { get; private set; }
		public static bool localClientActive { get { return s_LocalConnection != null; } }
		public static int listenPort { get; private set; }
		public static List<NetworkConnection> connections { get { return s_Connections; } }

		public static bool Listen(int serverPort)
		{
			listenPort = serverPort;
			active = true;
			return true;
		}

		public static void Shutdown()
		{
			foreach (NetworkIdentity identity in new List<NetworkIdentity>(s_Objects.Values))
			{
				if (identity != null)
				{
					UnityEngine.Object.Destroy(identity.gameObject);
				}
			}
			s_Objects.Clear();
			s_Handlers.Clear();
			foreach (NetworkConnection conn in s_Connections)
			{
				conn.m_Deliver = null;
			}
			s_Connections.Clear();
			s_LocalConnection = null;
			active = false;
		}

		public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
		{
			s_Handlers[msgType] = handler;
		}

		public static bool SendToAll(short msgType, MessageBase msg)
		{
			bool result = true;
			foreach (NetworkConnection conn in new List<NetworkConnection>(s_Connections))
			{
				result &= conn.Send(msgType, msg);
			}
			return result;
		}

		// Joins the host's own client to this server; returns the server's end of the pair.
		internal static NetworkConnection ConnectLocalClient(NetworkClient client)
		{
			NetworkConnection serverSide = new NetworkConnection { connectionId = 0, address = "localClient" };
			NetworkConnection clientSide = new NetworkConnection { connectionId = 0, address = "localServer" };
			serverSide.m_Deliver = (msgType, payload) => NetworkConnection.Invoke(client.m_Handlers, msgType, payload, clientSide);
			clientSide.m_Deliver = (msgType, payload) => NetworkConnection.Invoke(s_Handlers, msgType, payload, serverSide);
			s_Connections.Add(serverSide);
			s_LocalConnection = serverSide;
			client.connection = clientSide;
			return serverSide;
		}

		public static void SetClientReady(NetworkConnection conn)
		{
			conn.isReady = true;
		}

		public static void SetAllClientsNotReady()
		{
			foreach (NetworkConnection conn in s_Connections)
			{
				conn.isReady = false;
			}
		}

		public static GameObject FindLocalObject(NetworkInstanceId netId)
		{
			NetworkIdentity identity;
			if (s_Objects.TryGetValue(netId, out identity) && identity != null)
			{
				return identity.gameObject;
			}
			return null;
		}

		public static void Spawn(GameObject obj)
		{
			SpawnObject(obj, null, false, 0);
		}

		public static bool SpawnWithClientAuthority(GameObject obj, GameObject player)
		{
			NetworkIdentity playerIdentity = player == null ? null : player.GetComponent<NetworkIdentity>();
			if (playerIdentity == null || playerIdentity.connectionToClient == null)
			{
				Debug.LogError("SpawnWithClientAuthority player object has no NetworkIdentity or no connection");
				return false;
			}
			return SpawnWithClientAuthority(obj, playerIdentity.connectionToClient);
		}

		public static bool SpawnWithClientAuthority(GameObject obj, NetworkConnection conn)
		{
			return SpawnObject(obj, conn, false, 0);
		}

		public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
		{
			if (!SpawnObject(player, conn, true, playerControllerId))
			{
				return false;
			}
			conn.playerControllers.Add(new PlayerController(player, playerControllerId));
			return true;
		}

		public static void DestroyPlayersForConnection(NetworkConnection conn)
		{
			foreach (PlayerController player in conn.playerControllers)
			{
				if (player.gameObject != null)
				{
					Destroy(player.gameObject);
				}
			}
			conn.playerControllers.Clear();
		}

		public static void Destroy(GameObject obj)
		{
			if (obj == null)
			{
				return;
			}
			NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
			if (identity != null)
			{
				s_Objects.Remove(identity.netId);
				foreach (NetworkBehaviour behaviour in identity.Behaviours)
				{
					behaviour.OnNetworkDestroy();
				}
			}
			UnityEngine.Object.Destroy(obj);
		}

		internal static void Forget(NetworkIdentity identity)
		{
			NetworkIdentity known;
			if (s_Objects.TryGetValue(identity.netId, out known) && known == identity)
			{
				s_Objects.Remove(identity.netId);
			}
		}

		// Gives the object an id, then starts it on the server and, on a host, on the host's own client.
		private static bool SpawnObject(GameObject obj, NetworkConnection owner, bool isPlayer, short playerControllerId)
		{
			if (!active)
			{
				Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server.");
				return false;
			}
			NetworkIdentity identity = obj == null ? null : obj.GetComponent<NetworkIdentity>();
			if (identity == null)
			{
				Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj);
				return false;
			}
			identity.netId = new NetworkInstanceId(s_NextNetId++);
			s_Objects[identity.netId] = identity;
			identity.connectionToClient = owner;
			identity.isServer = true;
			bool ownedByLocal = owner != null && owner == s_LocalConnection;
			identity.hasAuthority = owner == null || ownedByLocal;
			identity.playerControllerId = playerControllerId;
			NetworkBehaviour[] behaviours = identity.Behaviours;
			foreach (NetworkBehaviour behaviour in behaviours)
			{
				behaviour.OnStartServer();
			}
			if (!localClientActive)
			{
				return true;
			}
			identity.isClient = true;
			identity.isLocalPlayer = isPlayer && ownedByLocal;
			identity.connectionToServer = NetworkManager.singleton != null && NetworkManager.singleton.client != null ? NetworkManager.singleton.client.connection : null;
			foreach (NetworkBehaviour behaviour in behaviours)
			{
				behaviour.OnStartClient();
			}
			if (identity.isLocalPlayer)
			{
				foreach (NetworkBehaviour behaviour in behaviours)
				{
					behaviour.OnStartLocalPlayer();
				}
			}
			if (ownedByLocal)
			{
				foreach (NetworkBehaviour behaviour in behaviours)
				{
					behaviour.OnStartAuthority();
				}
			}
			return true;
		}
	}

	public class NetworkClient
	{
		private static readonly List<NetworkClient> s_Clients = new List<NetworkClient>();

		internal readonly Dictionary<short, NetworkMessageDelegate> m_Handlers = new Dictionary<short, NetworkMessageDelegate>();

		public NetworkClient()
		{
			s_Clients.Add(this);
		}

		public static bool active { get; internal set; }

		public NetworkConnection connection { get; internal set; }
		public string serverIp { get; private set; }
		public int serverPort { get; private set; }
		public bool isConnected { get { return connection != null && connection.isConnected; } }

		// There is no transport to a remote host: the client is started but never connects.
		public void Connect(string serverIp, int serverPort)
		{
			this.serverIp = serverIp;
			this.serverPort = serverPort;
			active = true;
		}

		public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
		{
			m_Handlers[msgType] = handler;
		}

		public bool Send(short msgType, MessageBase msg)
		{
			if (!isConnected)
			{
				Debug.LogError("NetworkClient Send when not connected to a server");
				return false;
			}
			return connection.Send(msgType, msg);
		}

		public void Disconnect()
		{
			if (connection != null)
			{
				connection.m_Deliver = null;
			}
		}

		public void Shutdown()
		{
			Disconnect();
			s_Clients.Remove(this);
			if (s_Clients.Count == 0)
			{
				active = false;
			}
		}
	}
}
