/*
 * Keeps the user's stamina, capped at MaxStaminaLimit, and its refill countdown in step with
 * elapsed time, as a singleton that survives scene loads. Update gathers frame time plus any
 * seconds reported as paused. Once at least a second has built up, it hands the total to
 * CountDownStaminaRefill, which adds stamina and rewinds the countdown. All state lives on
 * ClientUserDataManager.Instance.UserData; DedecutStamina and AddStamina change it directly and
 * start or clear the countdown at the full-stamina boundary.
 */
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;
using System;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
    public class UserStaminaManager : PausableMonoBehaviour
    {
        private const int MaxStaminaLimit = 10;

        public static UserStaminaManager Instance;

        private double _timeInterval;

        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// </summary>
        private void Awake()
        {
            // A second copy destroys its own GameObject, so only the first instance stays
            // registered.
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            
            Instance = this;

            DontDestroyOnLoad(this.gameObject);
        }

        /// <summary>
        /// Update is called every frame, if the MonoBehaviour is enabled.
        /// </summary>
        private void Update()
        {
            _timeInterval += Time.deltaTime;
            // Folding in PausedSeconds and then zeroing it lets time spent paused count toward
            // refills exactly once.
            _timeInterval += PausedSeconds;
            PausedSeconds = 0;
            // The whole accumulated value, not just one second, is passed on and then reset.
            if (_timeInterval >= 1)
            {
                CountDownStaminaRefill(_timeInterval);
                _timeInterval = 0;
            }
        }

        public void DedecutStamina()
        {
            // Throws at zero, so callers must check stamina first.
            if (ClientUserDataManager.Instance.UserData.CurrentStamina == 0)
            {
                throw new Exception("You don't have enough stamina!");
            }

            // No countdown runs at full stamina, so spending the first point starts a fresh full
            // refill period.
            if (ClientUserDataManager.Instance.UserData.CurrentStamina == MaxStaminaLimit)
            {
                ClientUserDataManager.Instance.UserData.StaminaRefillCountDown = new TimeSpan(GlobalCommon.StaminaRefillTime.Ticks);
            }

            ClientUserDataManager.Instance.UserData.CurrentStamina--;
        }

        public void AddStaminaBack()
        {
            AddStamina(1, false);
        }

        public void AddStamina(int staminaToAdd, bool ignoreFullStaminaLimit)
        {
            ClientUserDataManager.Instance.UserData.CurrentStamina += (short)staminaToAdd;
            // With ignoreFullStaminaLimit set to true, the total may go above MaxStaminaLimit.
            if (!ignoreFullStaminaLimit && ClientUserDataManager.Instance.UserData.CurrentStamina > MaxStaminaLimit)
            {
                ClientUserDataManager.Instance.UserData.CurrentStamina = (short)MaxStaminaLimit;
            }

            // At or above the cap the countdown is cleared, which matches the early return in
            // CountDownStaminaRefill.
            if (ClientUserDataManager.Instance.UserData.CurrentStamina >= MaxStaminaLimit)
            {
                ClientUserDataManager.Instance.UserData.StaminaRefillCountDown = TimeSpan.Zero;
            }
        }

        private void CountDownStaminaRefill(double seconds)
        {
            if (ClientUserDataManager.Instance == null ||
                ClientUserDataManager.Instance.UserData == null)
            {
                return;
            }

            // no need as stamina refill count down allows for overflow
            if (ClientUserDataManager.Instance.UserData.CurrentStamina >= MaxStaminaLimit)
            {
                return;
            }

            // If the current countdown has not run out, only the countdown shrinks.
            if (ClientUserDataManager.Instance.UserData.StaminaRefillCountDown.TotalSeconds >= seconds)
            {
                ClientUserDataManager.Instance.UserData.StaminaRefillCountDown -= TimeSpan.FromSeconds(seconds);
            }
            else
            {
                // Otherwise stamina is recomputed from the time left until full: the current
                // countdown plus one full refill period for every missing point after the next
                // one.
                var numberOfStaminaToRefill = MaxStaminaLimit - ClientUserDataManager.Instance.UserData.CurrentStamina;
                var totalTimeSpanUntilStaminaFull = (numberOfStaminaToRefill - 1) * GlobalCommon.StaminaRefillTime.TotalSeconds
                                                                  + ClientUserDataManager.Instance.UserData.StaminaRefillCountDown.TotalSeconds;
                // enough time has passed to refill stamina to full
                if (seconds >= totalTimeSpanUntilStaminaFull)
                {
                    ClientUserDataManager.Instance.UserData.CurrentStamina = (short)MaxStaminaLimit;
                    ClientUserDataManager.Instance.UserData.StaminaRefillCountDown = TimeSpan.Zero;
                }
                else
                {
                    // Example with a 300 s refill time: stamina 7, countdown 100 s and 450 s
                    // passed give 2*300+100 = 700 s to full. 700-450 leaves 250 s, so stamina = 10
                    // - (250/300 truncated to 0) - 1 = 9 and the countdown = 250 % 300 = 250 s.
                    totalTimeSpanUntilStaminaFull -= seconds;

                    ClientUserDataManager.Instance.UserData.CurrentStamina = (short)(MaxStaminaLimit - (short)(totalTimeSpanUntilStaminaFull /
                                                                            GlobalCommon.StaminaRefillTime.TotalSeconds) - 1);
                    
                    ClientUserDataManager.Instance.UserData.StaminaRefillCountDown = TimeSpan.FromSeconds(totalTimeSpanUntilStaminaFull %
                                                                                     GlobalCommon.StaminaRefillTime.TotalSeconds);
                }
            }
        }
    }
}
