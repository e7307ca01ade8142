/*
 * Pending action that counts frame time in whole milliseconds and calls FinishedHandler when
 * TotalMiniSecond is reached, once or, with Loop set, at each expiry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    public class Timer : PendingAction
    {
        public bool Loop;
        public int TotalMiniSecond;
        public System.Action<Timer> FinishedHandler;

        private int _currentTime = 0;

        protected override IEnumerator DoThings()
        {
            _currentTime = 0;
            while (true)
            {
                // Each frame's time is truncated to whole milliseconds; for example, a deltaTime
                // of 0.0167 adds 16.
                _currentTime += (int)(Time.deltaTime * 1000);
                if (_currentTime >= TotalMiniSecond)
                {
                    if (FinishedHandler != null)
                    {
                        FinishedHandler(this);
                    }
                    if (Loop)
                    {
                        // Any excess past the threshold is dropped, and a looping timer ends only
                        // through Stop.
                        _currentTime = 0;
                    }
                    else
                    {
                        yield break;
                    }
                }
                yield return null;
            }
        }

        public static Timer Create(string name, int totalTime, bool loop, Action<Timer> onFinished)
        {
            var timer = CreateNew<Timer>(name, null);
            timer.TotalMiniSecond = totalTime;
            timer.Loop = loop;
            // The callback goes into FinishedHandler, not OnFinished, so it fires at each expiry
            // rather than when the action is destroyed.
            timer.FinishedHandler = onFinished;
            return timer;
        }
    }
}
