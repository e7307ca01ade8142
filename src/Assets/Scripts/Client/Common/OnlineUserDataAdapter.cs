/*
 * Wraps the client's HTTP requests for the update check, login and campaign fights, turning each
 * server response into caller callbacks. Every method builds a request message and hands it to
 * HttpMessageManager.SendHttpMessage with a success lambda and a network-error lambda,
 * null-checking each callback before invoking it. Login and CheckForUpdate also leave their
 * results in static flags that other code can poll. Login stores the returned user id in
 * PlayerPrefs, and CheckForUpdate reads it back on later calls. The fight methods read the current
 * user from ClientUserDataManager, so that data must already be loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using static Common.Assets.Scripts.Common.GlobalCommon;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using SellaRo.Assets.Scripts.Common.User;
using SellaRo.Assets.Scripts.Client.GamePlay;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.GamePlay;
using UnityEngine;

namespace Assets.Scripts.Client.Common
{
	public class OnlineUserDataAdapter
	{
        /// <summary>
        /// These statics are shared by every caller; LoginSuccess keeps the last response's outcome
        /// until another login response arrives.
        /// </summary>
        public static bool LoginSuccess = false;
        public static bool LoginFinished = false;
        /// <summary>
        /// Written only when the server rejects a login, so after a success it still holds any
        /// earlier failure reason.
        /// </summary>
        public static LoginMessage.LoginFailReason LoginFailedReason;

        /// <summary>
        /// Becomes true only after a successful response; a network error leaves it false.
        /// </summary>
        public static bool NeedUpdateChecked = false;

        public static void CheckForUpdate(Action<CheckForUpdateMessage.ResponseData> onCheckForUpdateSuccess, Action<string, string> onNetworkError)
        {
            // Yields -1 when no login has ever stored a user id under this key.
            var userId = PlayerPrefs.GetInt("UserIdPlayerPref", -1);
            var message = new CheckForUpdateMessage(new CheckForUpdateMessage.RequestData
            {
                UserId = userId,
                ClientMajorVersion = ClientVersion.MajorVersion,
                ClientMinorVersion = ClientVersion.MinorVersion
            });
            HttpMessageManager.SendHttpMessage(message,
                response =>
                {
                    if (onCheckForUpdateSuccess != null)
                    {
                        onCheckForUpdateSuccess(response);
                    }
                    // Set after the callback runs, so code inside the callback still sees false.
                    NeedUpdateChecked = true;
                },
                (error, debug) =>
                {
                    if (onNetworkError != null)
                    {
                        onNetworkError(error, debug);
                    }
                }
                );
        }

        public static void Login(LoginMessage.LoginMessageRequestData request, Action<LoginMessage.LoginMessageResponseData> onLoginSuccessfully, Action<string, string> onNetworkError)
        {
            // Reset so pollers wait for this attempt; only a server response sets it back to true,
            // so after a network error it stays false.
            LoginFinished = false;
            var message = new LoginMessage(request);
            HttpMessageManager.SendHttpMessage(message, 
                response =>
                {
                    if (response.Result)
                    {
                        // The flag is set before the callback, but the user id is written to
                        // PlayerPrefs only after the callback returns.
                        LoginSuccess = true;
                        if (onLoginSuccessfully != null)
                        {
                            onLoginSuccessfully(response);
                        }
                        PlayerPrefs.SetInt("UserIdPlayerPref", response.UserData.UserId);
                        PlayerPrefs.Save();
                    } 
                    else
                    {
                        // A rejected login calls no callback; callers learn of it only through
                        // LoginSuccess, LoginFailedReason and LoginFinished.
                        LoginSuccess = false;
                        LoginFailedReason = response.FailReason;
                    }
                    LoginFinished = true;
                },
                (error, debug) =>
                {
                    if (onNetworkError != null)
                    {
                        onNetworkError(error, debug);
                    }
                });
        }

        public static PendingAction JoinCampaignFight(CampaignRace race, int levelOrder, int equippedSetIndex, Dictionary<int, UserHeroData> frontRowHeroes, Dictionary<int, UserHeroData> backRowHeroes, Action<JoinCampaignFightMessage.ResponseData> onJoinFightSuccess, Action<string> onJoinFightFailed, Action<string, string> onNetworkError)
        {
            // Dereferenced immediately for UserId, so this throws if user data has not been loaded
            // yet.
            var localUserData = ClientUserDataManager.Instance.UserData;
            // Each row is sent as slot key to hero id, for example {0: hero whose HeroId is 7}
            // becomes {0: 7}; a null row dictionary makes ToDictionary throw before anything is
            // sent.
            var message = new JoinCampaignFightMessage(new JoinCampaignFightMessage.RequestData
            {
                UserId = localUserData.UserId,
                LevelRace = race,
                LevelOrder = levelOrder,
                FrontRowHeroes = frontRowHeroes.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.HeroId),
                BackRowHeroes = backRowHeroes.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.HeroId),
                UsedSetIndex = equippedSetIndex
            });

            return HttpMessageManager.SendHttpMessage(message,
                response =>
                {
                    // A reply with Result false counts as a refusal and hands only its
                    // ErrorMessage to onJoinFightFailed, not the whole response.
                    if (response.Result)
                    {
                        if (onJoinFightSuccess != null)
                        {
                            onJoinFightSuccess(response);
                        }
                    }
                    else
                    {
                        if (onJoinFightFailed != null)
                        {
                            onJoinFightFailed(response.ErrorMessage);
                        }
                    }
                },
                (error, debug) =>
                {
                    if (onNetworkError != null)
                    {
                        onNetworkError(error, debug);
                    }
                },
                30f
                );
        }

        public static PendingAction ReportCampaignFightEnd(
            long fightId,
            CampaignRace currentRace, int currentLevelOrder,
            bool allHeroAlive, bool allHero50PlusPercentHpLeft,
            Action<ReportCampaignFightEndMessage.ResponseData> onSuccess, 
            Action<ReportCampaignFightEndMessage.ResponseData> onFailed,
            Action<string, string> onNetworkError,
            Action onNetworkTimeout
            )
        {
            var localUserData = ClientUserDataManager.Instance.UserData;
            // LastGameStats and BurstedElementShards are read from their singletons at the moment
            // of the call, so this must run before those values are cleared for the next fight.
            var message = new ReportCampaignFightEndMessage(new ReportCampaignFightEndMessage.RequestData
            {
                UserId = localUserData.UserId,
                CurrentRace = currentRace,
                CurrentLevelOrder = currentLevelOrder,
                LastGameStats = PlayerStatsManager.Instance.LastGameStats,

                AllHeroAlive = allHeroAlive,
                AllHero50PlusPercentHpLeft = allHero50PlusPercentHpLeft,
                BurstedElementShards = GamePlayContext.Instance.BurstedElementShards,
                FightId = fightId
            });
            
            return HttpMessageManager.SendHttpMessage(message, 
                responseData =>
                {
                    if (responseData.Result)
                    {
                        if (onSuccess != null)
                        {
                            onSuccess(responseData);
                        }
                    }
                    else
                    {
                        // Unlike JoinCampaignFight, a refused report passes the whole response
                        // data to onFailed.
                        if (onFailed != null)
                        {
                            onFailed(responseData);
                        }
                    }
                },
                (error, errorDetails) =>
                {
                    if (onNetworkError != null)
                    {
                        onNetworkError(error, errorDetails);
                    }
                },
                onNetworkTimeout: () =>
                {
                    // Timeouts are reported through their own callback, apart from onNetworkError.
                    if (onNetworkTimeout != null)
                    {
                        onNetworkTimeout();
                    }
                });
        }

        public static void Refresh(Action<UserData> onRefreshSuccessfully)
        {
        }
	}
}
