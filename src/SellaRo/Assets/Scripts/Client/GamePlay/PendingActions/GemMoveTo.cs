/*
 * Sends a gem toward To with a single physics impulse rather than moving it by hand. Drag is
 * zeroed, the body is made non-kinematic and given Velocity along the direction, and the code
 * waits frame by frame until the gem is close enough. It then snaps the gem onto To, makes it
 * kinematic and restores the drag.
 */
using System.Collections;
using Scripts.Client.GamePlay;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    public class GemMoveTo : PendingAction
    {
        public float Velocity;
        public Vector3 To;
        public Gem TheGem;

        private const float threshold = 0.02f;

        protected override IEnumerator DoThings()
        {
            Rigidbody rigidBody = this.TheGem.GetComponent<Rigidbody>();
            var originalDrag = rigidBody.drag;
            rigidBody.drag = 0f;

            // Already in range: snap and return without applying any force.
            if (CheckArrived())
            {
                Arrive();
                rigidBody.drag = originalDrag;
                yield break;
            }

            Vector3 direction = (To - TheGem.transform.position);
            direction.Normalize();

            rigidBody.isKinematic = false;
            rigidBody.AddForce(Velocity * direction, ForceMode.VelocityChange);

            while (!CheckArrived())
            {
                yield return null;
            }

            Arrive();

            rigidBody.drag = originalDrag;
        }

        private bool CheckArrived()
        {
            // Close enough means within the distance covered in threshold seconds at Velocity, for
            // example 0.2 units at Velocity 10.
            return (To - TheGem.transform.position).magnitude <= Velocity * GemMoveTo.threshold;
        }

        private void Arrive()
        {
            var rigidBody = TheGem.GetComponent<Rigidbody>();
            rigidBody.isKinematic = true;
            rigidBody.velocity = Vector3.zero;
            rigidBody.transform.position = To;
        }
    }
}
