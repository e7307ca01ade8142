/*
 * Shifts the camera away from its start position while the device tilts, by the gap between the
 * current gravity reading and a slowly following average. As the average catches up the gap closes
 * and the camera eases back, so only changes in tilt move it.
 */
using Assets.Scripts.Client.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers
{
    [RequireComponent(typeof(Camera))]
    public class GravitySensorCameraControl : MonoBehaviour
    {
        public static bool Enabled = true;

        public const float StandardGravityVectorY = -0.7f;
        public const float StandardGravityVectorX = 0f;

        public const float MaxCameraMovementX = 1.5f;
        public const float MaxCameraMovementY = 0.5f;

        public const float SmoothTime = 0.15f;
        public const float CameraGoBackLerpSpeed = 5f;

        private float _averageGravityVectorX = 0f;
        private float _averageGravityVectorY = StandardGravityVectorY;

        private Vector3 _cameraStartupPosition;
        private Vector3 _currentVelocity = Vector3.zero;

        private Camera _camera;

        // Use this for initialization
	    void Start ()
	    {
	        Input.gyro.enabled = true;

	        this._camera = this.GetComponent<Camera>();
	        this._cameraStartupPosition = this.transform.position;
	    }
	
	    void FixedUpdate ()
	    {
	        if (!this.enabled)
	        {
	            return;
	        }

	        float newGravityVectorX = Input.gyro.gravity.x;
	        float newGravityVectorY = Input.gyro.gravity.y;

	        // Tilt on the gravity x axis moves the camera along x, and tilt on y moves it along z;
	        // e.g. average x 0 and reading 0.2 give 1.5 * 0.2 = 0.3 units.
	        float deltaGX = -MaxCameraMovementX*(this._averageGravityVectorX - newGravityVectorX);
	        float deltaGY = -MaxCameraMovementY*(this._averageGravityVectorY - newGravityVectorY);

	        this._camera.transform.position = Vector3.SmoothDamp(this._camera.transform.position, this._cameraStartupPosition + new Vector3(deltaGX, 0f, deltaGY), ref this._currentVelocity, SmoothTime);

            // In FixedUpdate, Time.deltaTime is the fixed step, so at 0.02 s the average moves 10%
            // of the way toward the reading each step.
            this._averageGravityVectorX = Mathf.Lerp(this._averageGravityVectorX, newGravityVectorX, Time.deltaTime * CameraGoBackLerpSpeed);
            this._averageGravityVectorY = Mathf.Lerp(this._averageGravityVectorY, newGravityVectorY, Time.deltaTime * CameraGoBackLerpSpeed);
	    }

        void OnGUI()
        {
        }
    }
}
