/*
 * Sets the assigned particle system's start color from the Inspector value once, at Start.
 */
using UnityEngine;

namespace Assets.Scripts.Client.Common.Helpers
{
    public class GemChangeElementEffectSetup : MonoBehaviour
    {
        public ParticleSystem Effect;
        public Color StartColor;

        void Start()
        {
            this.Effect.startColor = this.StartColor;
        }
    }
}
