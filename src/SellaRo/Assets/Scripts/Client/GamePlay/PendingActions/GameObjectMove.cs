/*
 * Moves a GameObject in a straight line from FromPosition to ToPosition at constant speed using an
 * iTween path with linear easing. It finishes when the tween's completion callback fires, and then
 * calls OnArrived if one is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Client.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    public class GameObjectMove : PendingAction
    {
        public float Velocity;
        public Vector3 FromPosition;
        public Vector3 ToPosition;
        public GameObject TheObject;
        public Action OnArrived;

        private const float threshold = 0.02f;

        private bool _arrived;

        private Vector3[] CreatePath(Vector3 fromPosition, Vector3 toPosition)
        {
            Vector3[] path = { fromPosition, toPosition };

            return path;
        }

        protected override IEnumerator DoThings()
        {
            _arrived = false;

            // Travel time is distance over Velocity, for example 4 units at Velocity 2 take 2; a
            // Velocity of zero gives an infinite or NaN duration.
            var duration = (ToPosition - FromPosition).magnitude / Velocity;

            ITweenHelper.MoveAlongPath(TheObject, CreatePath(FromPosition, ToPosition), iTween.EaseType.linear, iTween.LoopType.none, duration, () =>
            {
                _arrived = true;
            }, 0);

            // Polls once per frame until the tween callback sets _arrived, which was cleared at
            // the start so a reused instance waits again.
            while (!_arrived)
            {
                yield return null;
            }

            if (OnArrived != null)
            {
                OnArrived();
            }
        }
    }
}
