/*
 * Creates a two-player match through the NetworkManager's matchmaker when Start Test is pressed.
 * It then looks for that match by name on the Asia-Pacific, Europe and US matchmaking servers in
 * turn. CreateMatch's callback leads to OnMatchCreated, which hands CheckMatch to PendingAction,
 * and CheckMatch runs CheckIfMatchInArea once per region. The callbacks write _testing,
 * _matchFound and _result, and OnGUI reads them every frame to pick the labels it shows.
 */
using System;
using System.Collections;
using System.Linq;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using Utility = UnityEngine.Networking.Utility;

namespace SellaRo.Assets.Scripts.Client.Tests
{
    class TestMatchMaker : MonoBehaviour
    {
        public const string DefaultMatchName = "Test Match";

        /// <summary>
        /// Maximum player count sent with CreateMatch.
        /// </summary>
        public const int DefaultMatchSize = 2;

        /// <summary>
        /// Only this many matches are fetched per region, all from page 0, so a match beyond the
        /// first ten results is not seen.
        /// </summary>
        public const int MatchResultPageSize = 10;

        public const ulong UNetId = 0;

        /// <summary>
        /// Regional hosts that CheckMatch tries in Asia-Pacific, Europe, then US order.
        /// </summary>
        public const string ApMatchMakingBaseUri = "https://ap1-mm.unet.unity3d.com";
        public const string EuMatchMakingBaseUri = "https://eu1-mm.unet.unity3d.com";
        public const string UsMatchMakingBaseUri = "https://us1-mm.unet.unity3d.com";

        public const string GlobalMatchMakingUri = "https://mm.unet.unity3d.com";

        /// <summary>
        /// Message shown once _matchFound is set; it names the region whose server listed the
        /// match.
        /// </summary>
        private string _result;

        private bool _matchFound;

        private bool _testing;

        public NetworkManager TheNetworkManager;

        void OnGUI()
        {
            // StartMatchMaker runs first so that networkManager.matchMaker is available to
            // CreateMatch. Each press sends a new create request.
            if (GUILayout.Button("Start Test"))
            {
                TheNetworkManager.StartMatchMaker();
                CreateMatch(TheNetworkManager, this.OnMatchCreated, OnError);
            }

            if (this._testing)
            {
                GUILayout.Label("Looking for the match making center...");
            }

            if (this._matchFound)
            {
                GUILayout.Label(_result);
            }
        }

        private void OnError(string error)
        {
            Debug.LogError(error);
        }

        private void OnMatchCreated(MatchInfo matchInfo)
        {
            PendingAction.CreateNew("Check Match", CheckMatch);
        }

        private IEnumerator CheckMatch()
        {
            // Each regional callback sets this flag. The coroutine yields a frame at a time until
            // the current lookup reports, so regions are queried one after another, because every
            // lookup overwrites the shared matchmaker baseUri.
            var matchChecked = false;

            PendingAction.CreateNewWithGenericArg<NetworkManager, string, string, Action<bool>>(
                string.Empty,
                CheckIfMatchInArea,
                null,
                this.TheNetworkManager,
                DefaultMatchName,
                ApMatchMakingBaseUri,
                (found) =>
                    {
                        matchChecked = true;

                        if (found)
                        {
                            _testing = false;
                            _matchFound = true;
                            _result = "Your match is created in Asian Pacific center!";
                        }
                    });

            while (!matchChecked)
            {
                yield return null;
            }

            // Stop at the first region that lists the match; otherwise matchChecked is cleared and
            // the next region is tried.
            if (_matchFound)
            {
                yield break;
            }

            matchChecked = false;
            PendingAction.CreateNewWithGenericArg<NetworkManager, string, string, Action<bool>>(
                string.Empty,
                CheckIfMatchInArea,
                null,
                this.TheNetworkManager,
                DefaultMatchName,
                EuMatchMakingBaseUri,
                (found) =>
                    {
                        matchChecked = true;

                        if (found)
                        {
                            _testing = false;
                            _matchFound = true;
                            _result = "Your match is created in Europe center!";
                        }
                    });

            while (!matchChecked)
            {
                yield return null;
            }

            if (_matchFound)
            {
                yield break;    
            }

            matchChecked = false;
            PendingAction.CreateNewWithGenericArg<NetworkManager, string, string, Action<bool>>(
                string.Empty,
                CheckIfMatchInArea,
                null,
                this.TheNetworkManager,
                DefaultMatchName,
                UsMatchMakingBaseUri,
                (found) =>
                    {
                        matchChecked = true;

                        if (found)
                        {
                            _testing = false;
                            _matchFound = true;
                            _result = "Your match is created in USA center!";
                        }
                    });

            while (!matchChecked)
            {
                yield return null;
            }

            if (_matchFound)
            {
                yield break;
            }
        }

        /// <summary>
        /// Points the matchmaker at one regional host, lists the first page of matches, and reports
        /// through onMatchFound whether any has a name equal to matchName. For example, it reports
        /// true when the AP list contains "Test Match". The baseUri change stays in effect
        /// afterwards.
        /// </summary>
        private IEnumerator CheckIfMatchInArea(NetworkManager networkManager, string matchName, string matchMakingUrl, Action<bool> onMatchFound)
        {
            var matchListed = false;
            networkManager.matchMaker.baseUri = new Uri(matchMakingUrl);

            // Page 0, MatchResultPageSize results, empty name filter, private matches excluded,
            // then two zeros.
            networkManager.matchMaker.ListMatches(
                0,
                MatchResultPageSize,               
                string.Empty,
                true,
                0, 
                0,
                (success, extendedInfo, listedMatches) =>
                {
                    if (success)
                    {
                        var namedMatch = listedMatches.FirstOrDefault(md => md.name == matchName);
                        onMatchFound(namedMatch != null);
                    }

                    // This is set whether or not the request succeeded, so the wait loop below
                    // ends. onMatchFound is called only on success.
                    matchListed = true;
                }); 

            while (!matchListed)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Sets _testing before sending the request, so OnGUI shows the searching label at once.
        /// The arguments are the fixed name and size, advertised, an empty password and client
        /// addresses, and two zeros.
        /// </summary>
        private void CreateMatch(NetworkManager networkManager, Action<MatchInfo> onMatchCreated, Action<string> onError)
        {
            this._testing = true;
            networkManager.matchMaker.CreateMatch(
                DefaultMatchName,   
                DefaultMatchSize,   
                true,    
                string.Empty,                                                     
                string.Empty,                                                     
                string.Empty,                                                     
                0,                                                                
                0,                                                                
                (success, extendedInfo, createdMatchInfo) =>
                {
                    if (success)
                    {
                        // On success, the match's access token is registered under its network id
                        // before onMatchCreated runs.
                        Utility.SetAccessTokenForNetwork(
                            createdMatchInfo.networkId, 
                            new NetworkAccessToken(createdMatchInfo.accessToken.array));

                        if (onMatchCreated != null)
                        {
                            onMatchCreated.Invoke(createdMatchInfo);
                        }
                    }
                    else if (onError != null)
                    {
                        // A failed request passes the server's extended info to onError, which
                        // OnError writes to the error log.
                        onError("Create Match Failed: " + extendedInfo);
                    }
                });
        }
    }
}
