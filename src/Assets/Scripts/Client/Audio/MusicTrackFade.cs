/*
 * Fades one AudioSource's volume linearly over time as a component on the source's GameObject.
 * Start sets the starting volume and a per-second rate, and each Update moves the volume toward
 * its end point. When the end point is reached, Update invokes OnFadeFinished once and destroys
 * only this component, so the source keeps playing.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Client.Audio
{
    public class MusicTrackFade : MonoBehaviour
    {
        public float TargetVolume;
        public FadeType Type;
        public float Duration;
        public AudioSource Source;
        public Action OnFadeFinished;
        private float _speed;

        public float FadeoutStartVolume = 1.0f;


        // Use this for initialization
        void Start()
        {
            // A zero or negative Duration throws here, before any volume is changed.
            if (Duration <= 0)
            {
                throw new UnityException("Music track fade duration can't be negative number or zero!");
            }

            //Speed is per second
            _speed = 1.0f/Duration;
            switch (Type)
            {
                case FadeType.Fadein:
                    Source.volume = 0;
                    break;
                case FadeType.Fadeout:
                    Source.volume = FadeoutStartVolume;
                    break;
            }
        }

        // Update is called once per frame
        void Update()
        {
            float deltaTime = Time.deltaTime;
            switch (Type)
            {
                case FadeType.Fadein:
                    // Mathf.Min clamps the volume to exactly TargetVolume, so the equality check
                    // below succeeds on the frame the target would be overshot.
                    Source.volume = Mathf.Min(TargetVolume, Source.volume + deltaTime*_speed);
                    if (Mathf.Abs(Source.volume - TargetVolume) <= float.Epsilon)
                    {
                        if (OnFadeFinished != null)
                        {
                            OnFadeFinished();
                        }
                        Destroy(this);
                    }
                    break;
                case FadeType.Fadeout:
                    // Clamped at 0 so the fade-out ends exactly at silence.
                    Source.volume = Mathf.Max(0, Source.volume - deltaTime*_speed);
                    if (Mathf.Abs(Source.volume) <= float.Epsilon)
                    {
                        if (OnFadeFinished != null)
                        {
                            OnFadeFinished();
                        }
                        Destroy(this);
                    }
                    break;
            }
        }

        public enum FadeType
        {
            Fadein,
            Fadeout,
        }
    }
}
