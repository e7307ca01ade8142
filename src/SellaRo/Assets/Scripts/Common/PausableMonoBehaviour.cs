/*
 * Measures how long the app was paused or out of focus, using Unity's OnApplicationPause and
 * OnApplicationFocus messages. Both handlers share _paused and _lastPaused: losing pause or focus
 * records the time, and the first resume after that stores the elapsed seconds in PausedSeconds
 * for subclasses.
 */
using System;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Common
{
    public class PausableMonoBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Holds only the most recent gap; each resume overwrites it rather than adding to it.
        /// </summary>
        protected double PausedSeconds { get; set; }

        private bool _paused = false;
        private int _focusCounter = 0;
        private DateTime _lastPaused = DateTime.Now;

        private void OnApplicationPause(bool isGamePause)
        {
            if (isGamePause == true)
            {
                _paused = true;
                _lastPaused = DateTime.Now;
            }
            else
            {
                if (_paused == true)
                {
                    _paused = false;
                    PausedSeconds = (DateTime.Now - _lastPaused).TotalSeconds;
                }
            }
        }

        private void OnApplicationFocus(bool isGameFocus)
        {
            if (isGameFocus == true)
            {
                _focusCounter++;
                // After focus is lost, the counter restarts at 0, so only the second focus gain
                // closes the pause here unless OnApplicationPause(false) has already closed it.
                if (_focusCounter >= 2 && _paused == true)
                {
                    _paused = false;
                    PausedSeconds = (DateTime.Now - _lastPaused).TotalSeconds;
                }
            }
            else
            {
                // Losing focus restarts the pause clock even if a pause is already open.
                _paused = true;
                _lastPaused = DateTime.Now;
                _focusCounter = 0;
            }
        }
    }
}
