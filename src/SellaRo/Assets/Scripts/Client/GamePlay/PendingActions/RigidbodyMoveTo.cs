/*
 * Pending action that glides a rigidbody's transform to a target point at constant speed,
 * bypassing physics while it moves. It makes the body kinematic with zero drag and moves the
 * position each frame by Velocity times the frame time, never past the target. Once within the
 * arrival radius it snaps to the target, and it restores both physics settings afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    public class RigidbodyMoveTo : PendingAction
    {
        public float Velocity;
        public Vector3 To;
        public Rigidbody TheObject;

        private const float threshold = 0.02f;

        protected override IEnumerator DoThings()
        {
            float originalDrag = TheObject.drag;
            bool originalIsKinematic = TheObject.isKinematic;
            TheObject.drag = 0;
            TheObject.isKinematic = true;
            
            // Already close enough: snap, restore the settings and end without waiting a frame.
            if (CheckArrived())
            {
                Arrive();
                TheObject.drag = originalDrag;
                TheObject.isKinematic = originalIsKinematic;
                yield break;
            }

            while (true)
            {
                var direction = To - TheObject.transform.position;
                direction.Normalize();

                var deltaTime = Time.deltaTime;
                float desiredMoveDistance = Velocity * deltaTime;

                // The step is clamped to the remaining distance so the object never overshoots the
                // target.
                var moveDistance =
                    ( To - TheObject.transform.position ).sqrMagnitude < desiredMoveDistance * desiredMoveDistance ?
                    ( To - TheObject.transform.position ).magnitude : desiredMoveDistance;
                
                TheObject.transform.position += direction * moveDistance;

                if (CheckArrived())
                {
                    break;
                }

                yield return null;
            }
            
            Arrive();
            TheObject.drag = originalDrag;
            TheObject.isKinematic = originalIsKinematic;
            
        }

        private bool CheckArrived()
        {
            // The arrival radius grows with speed: Velocity 5 gives 5 × 0.02 = 0.1 units, after
            // which Arrive snaps the position exactly.
            return (To - TheObject.transform.position).magnitude <= Velocity * threshold;
        }

        private void Arrive()
        {
            TheObject.transform.position = To;
        }
    }
}
