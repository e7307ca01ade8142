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
	}
}

namespace UnityEngine.Networking.Match
{
	public class MatchInfo
	{
		public string address;
		public int port;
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
		public string name;
		public int maxSize;
		public int currentSize;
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

		// There is no relay server to show the token to, so it is not kept.
		public static void SetAccessTokenForNetwork(NetworkID netId, NetworkAccessToken accessToken) { }
	}
}
