// Networking stand-in (replaces UNet, UnityEngine.Networking): NetworkServer and NetworkClient with no transport: a server listens and starts its objects, but no client ever connects.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public static class NetworkServer
	{
		private static readonly Dictionary<NetworkInstanceId, GameObject> s_Objects = new Dictionary<NetworkInstanceId, GameObject>();
		private static uint s_NextNetId = 1;

		public static bool active { get; private set; }

		public static bool Listen(int serverPort)
		{
			active = true;
			return true;
		}

		public static void Shutdown()
		{
			s_Objects.Clear();
			active = false;
		}

		// No client connects, so no message arrives for a handler.
		public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { }

		public static bool SendToAll(short msgType, MessageBase msg)
		{
			return true;
		}

		public static GameObject FindLocalObject(NetworkInstanceId netId)
		{
			GameObject go;
			return s_Objects.TryGetValue(netId, out go) ? go : null;
		}

		// The object gets an id and starts on the server (there is no client to start it on).
		public static void Spawn(GameObject obj)
		{
			NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
			if (!active || identity == null)
			{
				Debug.LogError("SpawnObject for " + obj + ": no active server or no NetworkIdentity");
				return;
			}
			identity.netId = new NetworkInstanceId(s_NextNetId++);
			identity.isServer = true;
			s_Objects[identity.netId] = obj;
			foreach (NetworkBehaviour behaviour in obj.GetComponents<NetworkBehaviour>())
			{
				behaviour.OnStartServer();
			}
		}

		public static bool SpawnWithClientAuthority(GameObject obj, GameObject player)
		{
			Debug.LogError("SpawnWithClientAuthority: no client is connected");
			return false;
		}

		public static void Destroy(GameObject obj)
		{
			NetworkIdentity identity = obj == null ? null : obj.GetComponent<NetworkIdentity>();
			if (identity != null)
			{
				s_Objects.Remove(identity.netId);
			}
			Object.Destroy(obj);
		}
	}

	public class NetworkClient
	{
		public static bool active { get; internal set; }

		public NetworkConnection connection { get; private set; }

		// There is no transport: the client is started but never connects.
		public void Connect(string serverIp, int serverPort)
		{
			active = true;
		}

		public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { }

		public bool Send(short msgType, MessageBase msg)
		{
			Debug.LogError("NetworkClient Send when not connected to a server");
			return false;
		}

		public void Shutdown()
		{
			active = false;
		}
	}
}
