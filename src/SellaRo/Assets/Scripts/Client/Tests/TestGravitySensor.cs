/*
 * Moves the camera away from its start position by how far the device's gravity reading differs
 * from a slowly updated average, so a tilt that is held drifts back to centre. Each physics step
 * it computes this offset, eases the camera toward it with SmoothDamp, and then moves the average
 * toward the current reading.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Tests
{
    public class TestGravitySensor : MonoBehaviour
    {
        public const float StandardGravityVectorY = -0.7f;
        public const float StandardGravityVectorX = 0;
        public float AverageGravityVectorX;
        public float AverageGravityVectorY = StandardGravityVectorY;
        [Range(1, 100)]
        public float LerpSpeed = 3;
        public Camera MainCamera;
        public Vector3 LookAt;
        public float MaxCameraMovementX;
        public float MaxCameraMovementY;
        public float MaxCameraRotationZ;
        public float SmoothTime;
        Vector3 _cameraStartupPosition;
        Vector3 _currentVelocity;
        float _velocity;
        Quaternion _cameraStartupRotation;

        // Use this for initialization
        void Start()
        {
            _cameraStartupPosition = MainCamera.transform.position;
            _cameraStartupRotation = MainCamera.transform.rotation;
        }

        void FixedUpdate()
        {
            var currentGravityVectorX = Input.gyro.gravity.x;
            var currentGravityVectorY = Input.gyro.gravity.y;
            // The offset grows with the gap between reading and average; for example,
            // MaxCameraMovementX 2 with an average of 0 and a reading of 0.1 gives -2 * (0 - 0.1)
            // = 0.2 along x.
            var currentMovementX = -MaxCameraMovementX * (AverageGravityVectorX - currentGravityVectorX);
            var currentMovementY = -MaxCameraMovementY * (AverageGravityVectorY - currentGravityVectorY);
            // Gravity y drives the camera's z, so vertical tilt moves the camera forward or back
            // while the target keeps the start height.
            var finalPosition = _cameraStartupPosition + new Vector3(currentMovementX, 0, currentMovementY);
            MainCamera.transform.position = Vector3.SmoothDamp(MainCamera.transform.position, finalPosition,
                ref _currentVelocity,
                SmoothTime);

            // Updated after the camera move, so this step's offset uses the previous average; a
            // larger LerpSpeed makes the offset fade back faster.
            AverageGravityVectorX = Mathf.Lerp(AverageGravityVectorX, currentGravityVectorX, Time.deltaTime * LerpSpeed);
            AverageGravityVectorY = Mathf.Lerp(AverageGravityVectorY, currentGravityVectorY, Time.deltaTime * LerpSpeed);
        }

        private void OnGUI()
        {
            var gravityVector = Input.gyro.gravity;
            var userAccVector = Input.gyro.userAcceleration;
            GUILayout.Label(string.Format("gravity vector is: ({0:#.###}, {1:#.###}, {2:#.###})", gravityVector.x,
                gravityVector.y, gravityVector.z));
            GUILayout.Label(string.Format("user acc vector is ({0:#.###}, {1:#.###}, {2:#.###})", userAccVector.x,
                userAccVector.y, userAccVector.z));
        }
    }
}
