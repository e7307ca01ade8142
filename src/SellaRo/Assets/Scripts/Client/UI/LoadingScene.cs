/*
 * Spins the loading circle through its shader. Both rotation properties start at zero, and each
 * frame they are set to the elapsed time multiplied by the inner and outer speeds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI
{
    public class LoadingScene : MonoBehaviour
    {
        public float InnerCircleRotatingSpeed;
        public float OuterCircleRotatingSpeed;
        public Image RotatingCircle;
        private float _elapsedTime;
        private Material _circleMaterial;

        private void Awake()
        {
            _circleMaterial = RotatingCircle.material;
        }

        private void Start()
        {
            _circleMaterial.SetFloat("_Clockwise", 0);
            _circleMaterial.SetFloat("_Anticlockwise", 0);

        }

        private void Update()
        {
            _elapsedTime += Time.deltaTime;

            // The values grow with time rather than being reset, so the speeds are in shader units
            // per second.
            RotatingCircle.material.SetFloat("_Clockwise", _elapsedTime * InnerCircleRotatingSpeed);
            RotatingCircle.material.SetFloat("_Anticlockwise", _elapsedTime * OuterCircleRotatingSpeed);
        }
    }
}
