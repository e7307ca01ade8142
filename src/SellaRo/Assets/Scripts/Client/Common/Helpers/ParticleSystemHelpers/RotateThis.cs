/*
 * Spins the object each frame at the per-axis speeds in degrees per second, about its own axes
 * when Local is set and about world axes otherwise.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers.ParticleSystemHelpers
{
    public class RotateThis : MonoBehaviour
    {
        public float RotationSpeedX;
        public float RotationSpeedY;
        public float RotationSpeedZ;
        public bool Local;

        private Vector3 _rotationVector;

        void Start()
        {
            // The speeds are read once here, so changing them after Start has no effect.
            _rotationVector = new Vector3(RotationSpeedX, RotationSpeedY, RotationSpeedZ);
        }

        // Update is called once per frame
        public virtual void Update()
        {
            transform.Rotate(_rotationVector * Time.deltaTime, Local ? Space.Self : Space.World);
        }
    }
}
