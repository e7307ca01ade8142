/*
 * Scales the emission rate of a set of particle systems by one strength, drawn at start from
 * AvailableStrengths by Helper.PickRandom, which is passed StrengthWeigths. Awake records each
 * system's base rate so the scaling is applied to the base value.
 */
using Common.Assets.Scripts.Common;
using System.Collections.Generic;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
    public class WeatherController : MonoBehaviour
    {
        private float _strenght;

        /// <summary>
        /// Unity applies Range to each list element in the Inspector.
        /// </summary>
        [Range(0f, 1f)]
        public List<float> AvailableStrengths = new List<float>();

        [Range(1, 100)]
        public List<int> StrengthWeigths = new List<int>();
        public List<ParticleSystem> WeatherParticleSystems = new List<ParticleSystem>();

        private readonly List<float> _originalEmitRate = new List<float>();

        private void Awake()
        {
            _originalEmitRate.Clear();
            foreach (ParticleSystem rain in WeatherParticleSystems)
            {
                _originalEmitRate.Add(rain.emission.rateOverTime.constant);
            }
        }

        private void Start()
        {
            _strenght = Helper.PickRandom(AvailableStrengths, false, StrengthWeigths);
            SetRain();
        }

        private void SetRain()
        {
            // Loops over the rates recorded in Awake, so systems added to the list later are left
            // alone.
            for (int i = 0; i < _originalEmitRate.Count; i++)
            {
                // The emission module is a handle onto the particle system, so setting
                // rateOverTime on this local copy changes the system itself.
                var emission = WeatherParticleSystems[i].emission;
                emission.rateOverTime = _originalEmitRate[i] * _strenght;
            }
        }
    }
}
