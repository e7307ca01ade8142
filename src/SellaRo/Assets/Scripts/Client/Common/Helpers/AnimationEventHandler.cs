/*
 * Runs a callback at a point in an animation clip by adding an AnimationEvent that calls
 * OnAnimationEvent with an integer index. That index is mapped to the callback in the handler
 * component on the animator's object. RegisterAnimationEvent adds the handler on first use and
 * reuses an existing event at the same time, while OnDestroy removes this handler's events from
 * their clips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers
{
    public class AnimationEventHandler : MonoBehaviour
    {
        private const float AnimationDifferenceTolerance = 0.01f;

        private readonly Dictionary<int, global::Common.Assets.Scripts.Common.Tuple<string, Action>> _actions = new Dictionary<int, global::Common.Assets.Scripts.Common.Tuple<string, Action>>();
        /// <summary>
        /// Static, so indices are handed out across all handlers and each newly added event gets a
        /// fresh one.
        /// </summary>
        private static int _nextIndex;

        // called by animation event, do not delete
        public void OnAnimationEvent(int handlerIndex)
        {
            // Indices this handler never registered are ignored.
            if (!_actions.ContainsKey(handlerIndex))
            {
                return;
            }

            _actions[handlerIndex].Item2();
        }

        /// <summary>
        /// timeRatio is a fraction of the clip length, e.g. 0.5 on a 2 s clip places the event at 1
        /// s. An unknown clip name registers nothing.
        /// </summary>
        public static void RegisterAnimationEvent(Animator animator, string clipName, float timeRatio, Action action)
        {
            AnimationClip clip = animator.GetAnimationClipByName(clipName);
            if (clip == null)
            {
                return;
            }

            AnimationEventHandler eventHandler = animator.GetComponent<AnimationEventHandler>();
            if (eventHandler == null)
            {
                eventHandler = animator.gameObject.AddComponent<AnimationEventHandler>();
            }

            // event already exist
            AnimationEvent existEvent = clip.events.FirstOrDefault(e => e.functionName == "OnAnimationEvent" && Math.Abs(e.time - clip.length * timeRatio) < AnimationDifferenceTolerance);
            // An OnAnimationEvent event within 0.01 s of the target time is shared; if this
            // handler already holds that index, Dictionary.Add throws.
            if (existEvent != null)
            {
                eventHandler._actions.Add(existEvent.intParameter, new global::Common.Assets.Scripts.Common.Tuple<string, Action>(clipName, action));
                return;
            }

            AnimationEvent addEvent = new AnimationEvent
            {
                intParameter = _nextIndex,
                functionName = "OnAnimationEvent",
                time = clip.length * timeRatio
            };
            clip.AddEvent(addEvent);
            eventHandler._actions.Add(_nextIndex, new global::Common.Assets.Scripts.Common.Tuple<string, Action>(clipName, action));

            _nextIndex++;
        }

        void OnDestroy()
        {
            foreach (KeyValuePair<int, global::Common.Assets.Scripts.Common.Tuple<string, Action>> pair in this._actions)
            {
                RemoveAnimationEvent(this.GetComponent<Animator>(), pair.Value.Item1, pair.Key);
            }
            _actions.Clear();
        }

        private static void RemoveAnimationEvent(Animator animator, string clipName, int handlerIndex)
        {
            AnimationClip clip = animator.GetAnimationClipByName(clipName);
            if (clip == null)
            {
                return;
            }

            // Keeps every event except this handler's one, and the filtered array is assigned back
            // to clip.events to take effect.
            AnimationEvent[] events = clip.events.Where(e => e.functionName != "OnAnimationEvent" || e.intParameter != handlerIndex).ToArray();
            clip.events = events;
        }

    }
}
