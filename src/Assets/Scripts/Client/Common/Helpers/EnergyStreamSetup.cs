/*
 * Applies the two Inspector colors to the core and trail particle systems once, at Start, as the
 * start colors of newly emitted particles.
 */
using UnityEngine;

namespace Assets.Scripts.Client.Common.Helpers
{
    public class EnergyStreamSetup : MonoBehaviour
    {
        public ParticleSystem EnergyCore;
        public ParticleSystem EnergyTrail;

        public Color EnergyCoreColor;
        public Color EnergyTrailColor;

        void Start()
        {
            this.EnergyCore.startColor = this.EnergyCoreColor;

            this.EnergyTrail.startColor = this.EnergyTrailColor;
        }
    }
}
