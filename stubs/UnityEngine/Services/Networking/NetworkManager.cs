// Networking stand-in (replaces UNet, UnityEngine.Networking): NetworkManager; a host or a server listens and a client starts, but none ever connects.
using System.Collections.Generic;
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;

		public int networkPort = 7777;
		public string networkAddress = "localhost";
		public string onlineScene = string.Empty;
		public string matchName = "default";
		public uint matchSize = 4;
		public NetworkMatch matchMaker;
		public MatchInfo matchInfo;
		public List<MatchInfoSnapshot> matches;
		public NetworkClient client;

		private void Awake()
		{
			singleton = this;
		}

		public void StartMatchMaker()
		{
			if (matchMaker == null)
			{
				matchMaker = gameObject.AddComponent<NetworkMatch>();
			}
		}

		public bool StartServer()
		{
			// onlineScene is ignored here, while UNet's StartServer changes the server to it when
			// it is set.
			NetworkServer.Listen(networkPort);
			OnStartServer();
			return true;
		}

		public virtual NetworkClient StartHost()
		{
			OnStartHost();
			StartServer();
			return StartClient();
		}

		public virtual NetworkClient StartHost(MatchInfo info)
		{
			matchInfo = info;
			return StartHost();
		}

		public NetworkClient StartClient()
		{
			client = new NetworkClient();
			client.Connect(networkAddress, networkPort);
			OnStartClient(client);
			return client;
		}

		public NetworkClient StartClient(MatchInfo info)
		{
			matchInfo = info;
			return StartClient();
		}

		public void StopHost()
		{
			OnStopHost();
			StopServer();
			StopClient();
		}

		public void StopServer()
		{
			OnStopServer();
			NetworkServer.Shutdown();
		}

		public void StopClient()
		{
			OnStopClient();
			if (client != null)
			{
				client.Shutdown();
				client = null;
			}
		}

		public virtual void ServerChangeScene(string newSceneName)
		{
			// OnServerSceneChanged follows the load request at once, while UNet loads the scene in
			// the background, tells clients, and calls it only after loading ends.
			SceneManagement.SceneManager.LoadScene(newSceneName);
			OnServerSceneChanged(newSceneName);
		}

		public virtual void OnStartHost() { }
		public virtual void OnStartServer() { }
		public virtual void OnStartClient(NetworkClient client) { }
		public virtual void OnStopHost() { }
		public virtual void OnStopServer() { }
		public virtual void OnStopClient() { }
		public virtual void OnServerConnect(NetworkConnection conn) { }
		public virtual void OnServerDisconnect(NetworkConnection conn) { }
		public virtual void OnServerReady(NetworkConnection conn) { }
		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) { }
		public virtual void OnServerRemovePlayer(NetworkConnection conn, PlayerController player) { }
		public virtual void OnServerSceneChanged(string sceneName) { }
		public virtual void OnClientConnect(NetworkConnection conn) { }
		public virtual void OnClientDisconnect(NetworkConnection conn) { }
		public virtual void OnClientSceneChanged(NetworkConnection conn) { }
	}
}
