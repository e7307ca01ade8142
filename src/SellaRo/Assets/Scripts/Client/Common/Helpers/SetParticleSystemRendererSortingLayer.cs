/*
 * Puts the particle and trail renderers on this object and its children on one sorting layer and
 * order, once at Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers
{
    public class SetParticleSystemRendererSortingLayer : MonoBehaviour
    {
        public string SortingLayerName;
        public int SortingOrder;

        void Start()
        {
            // A ParticleSystem found here must also have a Renderer, since only the system itself
            // is null-checked.
            ParticleSystem particleSystem = GetComponent<ParticleSystem>();
            if (particleSystem != null)
            {
                Renderer partRenderer = particleSystem.GetComponent<Renderer>();
                partRenderer.sortingLayerName = SortingLayerName;
                partRenderer.sortingOrder = SortingOrder;
            }

            TrailRenderer trailRenderer = GetComponent<TrailRenderer>();
            if (trailRenderer != null)
            {
                trailRenderer.sortingLayerName = SortingLayerName;
                trailRenderer.sortingOrder = SortingOrder;
            }

            // GetComponentsInChildren also returns components on this object, so the root
            // renderers are set again with the same values, and inactive children are skipped.
            foreach (ParticleSystem childParticleSystem in GetComponentsInChildren<ParticleSystem>())
            {
                Renderer partRenderer = childParticleSystem.GetComponent<Renderer>();
                partRenderer.sortingLayerName = SortingLayerName;
                partRenderer.sortingOrder = SortingOrder;
            }

            foreach (TrailRenderer childTrailRenderer in GetComponentsInChildren<TrailRenderer>())
            {
                childTrailRenderer.sortingLayerName = SortingLayerName;
                childTrailRenderer.sortingOrder = SortingOrder;
            }
        }
    }
}
