// Networking stand-in (replaces UNet matchmaking, UnityEngine.Networking.Match/.Types, Utility): no matchmaking service is reachable, so listing finds no match and creating or joining fails.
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

	public class NetworkAccessToken
	{
		public byte[] array;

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
		public NetworkID networkId = NetworkID.Invalid;
		public NetworkAccessToken accessToken = new NetworkAccessToken(new byte[0]);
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

		// The matchmaking service the caller sets; none answers.
		public Uri baseUri;

		// Answers arrive on a later frame, as a web request's would.
		public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
		{
			return StartCoroutine(Answer(callback, true, string.Empty, new List<MatchInfoSnapshot>()));
		}

		public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			return StartCoroutine(Answer(callback, false, "No matchmaking service to create match '" + matchName + "'", (MatchInfo)null));
		}

		public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			return StartCoroutine(Answer(callback, false, "No matchmaking service to join match " + netId, (MatchInfo)null));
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
		// No source id was given to this machine.
		public static SourceID GetSourceID()
		{
			return SourceID.Invalid;
		}

		// There is no relay server to show the token to, so it is not kept.
		public static void SetAccessTokenForNetwork(NetworkID netId, NetworkAccessToken accessToken) { }
	}
}
