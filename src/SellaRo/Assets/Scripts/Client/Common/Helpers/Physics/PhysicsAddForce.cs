/*
 * Applies ForceToAdd once to the required Rigidbody at Start, using the chosen force mode.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers.Physics
{
    [RequireComponent(typeof(Rigidbody))]
    public class PhysicsAddForce : MonoBehaviour
    {
        public Vector3 ForceToAdd;
        public ForceMode Mode;

        void Start()
        {
            GetComponent<Rigidbody>().AddForce(ForceToAdd, Mode);
        }
    }
}
