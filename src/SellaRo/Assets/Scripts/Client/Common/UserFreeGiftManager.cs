/*
 * Counts down the player's free-gift timer in UserData. One persistent instance adds each frame's
 * deltaTime and any PausedSeconds from its base class. When at least one second has gathered, it
 * subtracts the whole amount from FreeGiftCountDown and clamps the result at zero.
 */
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Common;
using System;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
    public class UserFreeGiftManager : PausableMonoBehaviour
    {
        public static UserFreeGiftManager Instance;
        private double _timeInterval;

        private void Awake()
        {
            if (Instance != null)
                Destroy(gameObject);
            else
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        private void Update()
        {
            _timeInterval += Time.deltaTime;
            _timeInterval += PausedSeconds;
            PausedSeconds = 0;
            // Example: 0.6 s then 0.45 s makes 1.05 s, which is subtracted in a single step before
            // the interval restarts at 0.
            if (_timeInterval >= 1)
            {
                CountDownFreeGift(_timeInterval);
                _timeInterval = 0;
            }
        }

        private void CountDownFreeGift(double seconds)
        {
            // With no user data yet, the gathered interval is still reset by the caller, so that
            // time is not charged later.
            if (ClientUserDataManager.Instance == null || ClientUserDataManager.Instance.UserData == null)
                return;
            // decrease count down time by the time interval
            if (ClientUserDataManager.Instance.UserData.FreeGiftCountDown.TotalSeconds >= seconds)
            {
                ClientUserDataManager.Instance.UserData.FreeGiftCountDown -= TimeSpan.FromSeconds(seconds);
            }
            else
            {
                ClientUserDataManager.Instance.UserData.FreeGiftCountDown = TimeSpan.Zero;
            }
        }
    }
}
