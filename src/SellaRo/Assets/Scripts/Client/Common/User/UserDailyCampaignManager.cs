/*
 * Counts down the daily campaign timer in the player's UserData. A single persistent instance adds
 * up frame time plus the paused seconds reported by its base class. Once at least one second has
 * built up, it subtracts that total from the countdown and stops at zero. Time gathered while
 * ClientUserDataManager or its UserData is missing is dropped, because the interval resets anyway.
 */
using SellaRo.Assets.Scripts.Common;
using System;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.User
{
    public class UserDailyCampaignManager : PausableMonoBehaviour
    {
        public static UserDailyCampaignManager Instance;
        private double _timeInterval;

        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        private void Update()
        {
            _timeInterval += Time.deltaTime;
            // Adding PausedSeconds and then clearing it makes each reported paused amount count
            // once.
            _timeInterval += PausedSeconds;
            PausedSeconds = 0;
            if (_timeInterval >= 1)
            {
                CountDownDailyCampaign(_timeInterval);
                _timeInterval = 0;
            }
        }


        private void CountDownDailyCampaign(double seconds)
        {
            if (global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance == null ||
                global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData == null)
                return;
            // decrease count down time by the time interval
            if (global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData.DailyCampaign.CountDown.TotalSeconds >=
                seconds)
            {
                global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData.DailyCampaign.CountDown -=
                    TimeSpan.FromSeconds(seconds);
            }
            else
            {
                global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData.DailyCampaign.CountDown =
                    TimeSpan.Zero;
            }
        }
    }
}
