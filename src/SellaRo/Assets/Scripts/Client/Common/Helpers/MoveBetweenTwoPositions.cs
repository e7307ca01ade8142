/*
 * Moves the object back and forth between two world positions through ITweenHelper, and destroys
 * that helper, which stops the tween, when this component is destroyed.
 */
using Assets.Scripts.Client.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers
{
    public class MoveBetweenTwoPositions : MonoBehaviour
    {
        public Vector3 WorldPosition1;
        public Vector3 WorldPosition2;
        public float Duration;

        private ITweenHelper _itween;

        void Start()
        {
            var path = new Vector3[] {this.WorldPosition1, this.WorldPosition2};
            // Ping-pong looping means the helper never destroys itself, so OnDestroy below must
            // remove it.
            _itween = ITweenHelper.MoveAlongPath(gameObject, path, iTween.EaseType.easeOutSine, iTween.LoopType.pingPong, this.Duration, null);
        }

        void OnDestroy()
        {
            Destroy(_itween);
            _itween = null;
        }
    }
}
