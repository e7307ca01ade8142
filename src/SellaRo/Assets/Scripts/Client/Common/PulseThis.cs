/*
 * Makes its GameObject pulse in scale through an ITweenHelper that is created in Start and stopped
 * in OnDestroy. The inspector fields choose the scale factors, easing, duration and looping, or a
 * Setup call can set them before Start runs.
 */
using System;
using Assets.Scripts.Client.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
    public class PulseThis : MonoBehaviour
    {
        [SerializeField] private float _xScale = 1f;
        [SerializeField] private float _yScale = 1f;
        [SerializeField] private float _zScale = 1f;
        [SerializeField] private iTween.EaseType _easeType = iTween.EaseType.linear;
        [SerializeField, Range(0, 30)] private float _duration = 1f;
        [SerializeField] private bool _loop = true;
        [SerializeField, Range(0, 30)] private float _interval;

        private ITweenHelper _itweenHelper;

        private void Start()
        {
            // The fields are read only here, so a Setup call after Start does not change a pulse
            // that is already running.
            _itweenHelper = ITweenHelper.Pulse(gameObject, _xScale, _yScale, _zScale, _easeType, _duration, _loop,
                null);
        }

        private void OnDestroy()
        {
            _itweenHelper.Stop();
        }

        public void Setup(float xScale, float yScale, float zScale, iTween.EaseType easeType, float duration,
            bool loop, float interval)
        {
            _xScale = xScale;
            _yScale = yScale;
            _zScale = zScale;
            _easeType = easeType;
            _duration = duration;
            _loop = loop;
            _interval = interval;
        }
    }
}
