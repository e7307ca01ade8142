// Networking stand-in (replaces UNet matchmaking, UnityEngine.Networking.Match/.Types, Utility): no matchmaking service is reachable, so listing finds nothing and creating or joining fails.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Types
{
	public enum NetworkID : ulong
	{
		Invalid = ulong.MaxValue
	}

	public enum SourceID : ulong
	{
		Invalid = ulong.MaxValue
	}

	public enum AppID : ulong
	{
		Invalid = ulong.MaxValue
	}

	public enum NodeID : ushort
	{
		Invalid = 0
	}

	public class NetworkAccessToken
	{
		private const int NETWORK_ACCESS_TOKEN_SIZE = 64;

		public byte[] array;

		public NetworkAccessToken()
		{
			array = new byte[NETWORK_ACCESS_TOKEN_SIZE];
		}

		public NetworkAccessToken(byte[] array)
		{
			this.array = array;
		}

		public NetworkAccessToken(string strArray)
		{
			array = Convert.FromBase64String(strArray);
		}

		public string GetByteString()
		{
			return Convert.ToBase64String(array);
		}

		public bool IsValid()
		{
			if (array == null || array.Length != NETWORK_ACCESS_TOKEN_SIZE)
			{
				return false;
			}
			foreach (byte b in array)
			{
				if (b != 0)
				{
					return true;
				}
			}
			return false;
		}
	}
}

namespace UnityEngine.Networking.Match
{
	public class MatchInfo
	{
		public string address;
		public int port;
		public int domain;
		public NetworkID networkId = NetworkID.Invalid;
		public NetworkAccessToken accessToken = new NetworkAccessToken();
		public NodeID nodeId;
		public bool usingRelay;

		public override string ToString()
		{
			return string.Format("{0} @ {1}:{2} [{3},{4}]", networkId, address, port, nodeId, usingRelay);
		}
	}

	public class MatchInfoSnapshot
	{
		public NetworkID networkId;
		public NodeID hostNodeId;
		public string name;
		public int averageEloScore;
		public int maxSize;
		public int currentSize;
		public bool isPrivate;
	}

	public class NetworkMatch : MonoBehaviour
	{
		public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

		public Uri baseUri = new Uri("https://mm.unet.unity3d.com");

		// Answers arrive on a later frame, as a web request's would.
		public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
		{
			return StartCoroutine(Answer(callback, true, string.Empty, new List<MatchInfoSnapshot>()));
		}

		public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			return StartCoroutine(Answer(callback, false, "No matchmaking service at " + baseUri + " to create match '" + matchName + "'", (MatchInfo)null));
		}

		public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			return StartCoroutine(Answer(callback, false, "No matchmaking service at " + baseUri + " to join match " + netId, (MatchInfo)null));
		}

		private static IEnumerator Answer<T>(DataResponseDelegate<T> callback, bool success, string extendedInfo, T data)
		{
			yield return null;
			if (callback != null)
			{
				callback(success, extendedInfo, data);
			}
		}
	}
}

namespace UnityEngine.Networking
{
	public static class Utility
	{
		private static readonly Dictionary<NetworkID, NetworkAccessToken> s_DictTokens = new Dictionary<NetworkID, NetworkAccessToken>();

		// A stable id for this machine and user (FNV-1a of their names).
		public static SourceID GetSourceID()
		{
			ulong hash = 14695981039346656037UL;
			foreach (char c in Environment.MachineName + "/" + Environment.UserName)
			{
				hash ^= c;
				hash *= 1099511628211UL;
			}
			return (SourceID)(hash == ulong.MaxValue ? 0 : hash);
		}

		public static void SetAccessTokenForNetwork(NetworkID netId, NetworkAccessToken accessToken)
		{
			s_DictTokens[netId] = accessToken;
		}

		public static NetworkAccessToken GetAccessTokenForNetwork(NetworkID netId)
		{
			NetworkAccessToken token;
			return s_DictTokens.TryGetValue(netId, out token) ? token : new NetworkAccessToken();
		}
	}
}
