/*
 * Animates a gem dropping FallingDistance along negative z under Gravity, then optionally bouncing
 * up and settling back. The transform is moved by hand while the Rigidbody is kinematic with zero
 * drag. The original drag and kinematic flag are saved first and restored by Arrive, which also
 * snaps the gem exactly onto the target.
 */
using System;
using System.Collections;
using Debug = UnityEngine.Debug;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    public class GemFallingDown : PendingAction
    {
        public Rigidbody theObject;
        public float FallingDistance = 1f;
        public float BounceDistance = 0.1f;
        public bool NeedBounce = true;
        /// <summary>
        /// Must be negative for the gem to fall, since each frame adds deltaTime times Gravity to
        /// the speed along z.
        /// </summary>
        public float Gravity = -9.81f;

        private float oldDrag;
        private bool oldIsKinematic;
        private Vector3 To;

        protected override IEnumerator DoThings()
        {
            this.oldDrag = this.theObject.drag;
            this.oldIsKinematic = this.theObject.isKinematic;

            // The target is fixed once at the start, FallingDistance below the current z.
            this.To = this.theObject.transform.position + new Vector3(0f, 0f, -1f) * this.FallingDistance;
            // Kinematic so physics does not move the gem while this code sets its position each
            // frame.
            this.theObject.isKinematic = true;
            this.theObject.drag = 0f;

            bool fallingStage = true;
            bool bouncingStage = false;

            float speed = 0f;

            while (fallingStage)
            {
                if (this.theObject.transform.position.z <= this.To.z)
                {
                    if (this.NeedBounce == false)
                    {
                        Arrive();
                        yield break;
                    }

                    fallingStage = false;
                    bouncingStage = true;
                    // The fall is clamped to To.z, so the first term is normally zero and the
                    // bounce height is BounceDistance. The launch speed follows v = sqrt(2 d |g|):
                    // for example 0.1 and -9.81 give about 1.40 upward.
                    float distanceToBounce = Math.Abs((this.theObject.transform.position - this.To).z) + BounceDistance;
                    speed = Mathf.Sqrt(2 * distanceToBounce * Math.Abs(Gravity));
                    // continue rechecks the now false loop condition, so the bounce starts in the
                    // same frame without a yield.
                    continue;
                }
                var deltaTime = Time.deltaTime;
                speed = speed + deltaTime * Gravity;
                var newPosition =
                    this.theObject.transform.position +
                    new Vector3(0f, 0f, speed * deltaTime);

                // Clamping stops a large frame step from carrying the gem past the target.
                if (newPosition.z < this.To.z)
                {
                    newPosition.z = this.To.z;
                }

                this.theObject.transform.position = newPosition;

                yield return null;
            }

            while (bouncingStage)
            {
                // Ends only on the way down: speed starts positive at the bounce, and the gem
                // begins at To.z.
                if (this.theObject.transform.position.z <= this.To.z && speed < 0)
                {
                    Arrive();
                    yield break;
                }
                var deltaTime = Time.deltaTime;

                speed = speed + deltaTime * Gravity;

                this.theObject.transform.position +=
                    new Vector3(0f, 0f, speed * deltaTime);

                yield return null;
            }
        }

        private void Arrive()
        {
            this.theObject.drag = oldDrag;
            this.theObject.isKinematic = oldIsKinematic;
            this.theObject.transform.position = To;
        }
    }
}
