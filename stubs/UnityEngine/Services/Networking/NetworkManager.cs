// Networking stand-in (replaces UNet, UnityEngine.Networking): NetworkManager, hosting over the in-process loopback.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;
		public static string networkSceneName = string.Empty;

		public int networkPort = 7777;
		public string networkAddress = "localhost";
		public bool dontDestroyOnLoad = true;
		public string onlineScene = string.Empty;
		public GameObject playerPrefab;
		public bool autoCreatePlayer = true;
		public string matchName = "default";
		public uint matchSize = 4;
		public NetworkMatch matchMaker;
		public MatchInfo matchInfo;
		public List<MatchInfoSnapshot> matches;
		public NetworkClient client;
		public bool isNetworkActive;

		private void Awake()
		{
			if (singleton != null && singleton != this && dontDestroyOnLoad)
			{
				Destroy(gameObject);
				return;
			}
			singleton = this;
			if (dontDestroyOnLoad)
			{
				DontDestroyOnLoad(gameObject);
			}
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
			if (!NetworkServer.Listen(networkPort))
			{
				return false;
			}
			isNetworkActive = true;
			OnStartServer();
			if (!string.IsNullOrEmpty(onlineScene) && onlineScene != SceneManager.GetActiveScene().name)
			{
				ServerChangeScene(onlineScene);
			}
			return true;
		}

		public virtual NetworkClient StartHost()
		{
			OnStartHost();
			if (!StartServer())
			{
				return null;
			}
			client = new NetworkClient();
			NetworkConnection serverSide = NetworkServer.ConnectLocalClient(client);
			NetworkClient.active = true;
			OnStartClient(client);
			OnServerConnect(serverSide);
			OnClientConnect(client.connection);
			return client;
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
			isNetworkActive = true;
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
			if (!NetworkServer.active)
			{
				return;
			}
			OnStopServer();
			NetworkServer.Shutdown();
			isNetworkActive = false;
		}

		public void StopClient()
		{
			OnStopClient();
			if (client != null)
			{
				client.Shutdown();
				client = null;
			}
			isNetworkActive = false;
		}

		public virtual void ServerChangeScene(string newSceneName)
		{
			if (string.IsNullOrEmpty(newSceneName))
			{
				Debug.LogError("ServerChangeScene empty scene name");
				return;
			}
			networkSceneName = newSceneName;
			NetworkServer.SetAllClientsNotReady();
			StartCoroutine(LoadNetworkScene(newSceneName));
		}

		private IEnumerator LoadNetworkScene(string sceneName)
		{
			yield return SceneManager.LoadSceneAsync(sceneName);
			OnServerSceneChanged(sceneName);
			if (client != null && client.isConnected)
			{
				OnClientSceneChanged(client.connection);
			}
		}

		// The host's own client says it is ready and asks for its player.
		private void LocalClientReady(NetworkConnection conn)
		{
			conn.isReady = true;
			NetworkConnection serverSide = NetworkServer.connections.Count > 0 ? NetworkServer.connections[0] : null;
			if (serverSide == null)
			{
				return;
			}
			OnServerReady(serverSide);
			if (autoCreatePlayer)
			{
				OnServerAddPlayer(serverSide, 0);
			}
		}

		public virtual void OnStartHost()
		{
		}

		public virtual void OnStartServer()
		{
		}

		public virtual void OnStartClient(NetworkClient client)
		{
		}

		public virtual void OnStopHost()
		{
		}

		public virtual void OnStopServer()
		{
		}

		public virtual void OnStopClient()
		{
		}

		public virtual void OnServerConnect(NetworkConnection conn)
		{
		}

		public virtual void OnServerDisconnect(NetworkConnection conn)
		{
			NetworkServer.DestroyPlayersForConnection(conn);
		}

		public virtual void OnServerReady(NetworkConnection conn)
		{
			NetworkServer.SetClientReady(conn);
		}

		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
		{
			if (playerPrefab == null)
			{
				Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
				return;
			}
			if (playerPrefab.GetComponent<NetworkIdentity>() == null)
			{
				Debug.LogError("The PlayerPrefab does not have a NetworkIdentity. Please add a NetworkIdentity to the player prefab.");
				return;
			}
			GameObject player = Instantiate(playerPrefab);
			NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
		}

		public virtual void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
		{
			if (player.gameObject != null)
			{
				NetworkServer.Destroy(player.gameObject);
			}
		}

		public virtual void OnServerSceneChanged(string sceneName)
		{
		}

		public virtual void OnClientConnect(NetworkConnection conn)
		{
			if (string.IsNullOrEmpty(onlineScene))
			{
				LocalClientReady(conn);
			}
		}

		public virtual void OnClientDisconnect(NetworkConnection conn)
		{
			StopClient();
		}

		public virtual void OnClientSceneChanged(NetworkConnection conn)
		{
			LocalClientReady(conn);
		}
	}
}
