/*
 * Keeps one scene-persistent music player that plays clips from named groups, each on its own
 * child GameObject with an AudioSource. Initialize must run before any play or stop call, because
 * both are ignored until Ready is set. Each playing clip is tracked as a MusicTrack keyed by group
 * and clip name, so a given clip is tracked at most once. Fades are done by attaching
 * MusicTrackFade components to a track's GameObject. A fade-out's finish callback stops, notifies,
 * untracks and destroys the track, and Update does the same cleanup for non-looping tracks that
 * have ended on their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Audio;
using Scripts.Client.Common;
using UnityEngine;

namespace Assets.Scripts.Client.Audio
{
    public class MusicTrackPlayer : MonoBehaviour
    {
        public static MusicTrackPlayer Instance = null;

        public bool Ready = false;

        public Dictionary<MusicGroup, AudioClipGroup> AudioClipGroups = new Dictionary<MusicGroup, AudioClipGroup>();

        public List<MusicTrack> PlayingMusicTracks = new List<MusicTrack>();

        public float Volume { get; private set; }

        private void Awake()
        {
            // A second player destroys its own GameObject and returns early, so the first instance
            // stays registered.
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);

            // register as the singleton instance
		    Instance = this;

            // The stored preference is an on/off flag, so the starting volume is only ever 1 or 0.
            Volume = PlayerPrefs.GetInt("MusicOn", 1) == 1 ? 1.0f : 0;
        }

        public void Initialize()
        {
            LoadMusicGroup("MusicGroup_GamePlay", MusicGroup.GamePlay);
            LoadMusicGroup("MusicGroup_Menu", MusicGroup.Menu);
            Ready = true;
        }

        private void LoadMusicGroup(string groupPrefabPath, MusicGroup group)
        {
            var groupObj = ResourceManager.InstantiatePrefab("Music", groupPrefabPath, gameObject, false);
            // Dictionary.Add throws on a duplicate key, so calling Initialize a second time throws
            // here.
            AudioClipGroups.Add(group, groupObj.GetComponent<AudioClipGroup>());
        }

        public void Update()
        {
            // At most one finished track is removed per frame; the break is required because
            // removing from the list invalidates this enumeration.
            foreach (var playingMusicTrack in PlayingMusicTracks)
            {
                if (!playingMusicTrack.IsLoop() && !playingMusicTrack.IsPlaying())
                {
                    playingMusicTrack.Finished();
                    PlayingMusicTracks.Remove(playingMusicTrack);
                    Destroy(playingMusicTrack.Source.gameObject);
                    break;
                }
            }
        }

        public bool IsMusicPlaying(MusicGroup group, string clipName)
        {
            return PlayingMusicTracks.Any(mt => mt.Group == group && mt.AudioClipName == clipName);
        }

        public void FadeinMusic(MusicGroup group, string clipName, float fadeinDuration, bool loop = true, Action onMusicTrackFinished = null)
        {
            if(!Ready)
            {
                Debug.LogWarning("Play clip " + clipName + " failed because the clips are not loaded yet!");
                return;
            }

            if(!AudioClipGroups.ContainsKey(group))
            {
                Debug.LogError("No such music group! " + group);
                return;
            }

            // A clip that is already tracked is never started twice; instead its current fade
            // decides what happens.
            if (PlayingMusicTracks.MyAny(mt => mt.Group == group && mt.AudioClipName == clipName))
            {
                var musicTrack = PlayingMusicTracks.MyFirstOrDefault(mt => mt.Group == group && mt.AudioClipName == clipName);
                var mtf = musicTrack.Source.GetComponent<MusicTrackFade>();
                if (mtf == null)
                {
                    //No fade. Very strange but no fade. No need to do anything because it is playing
                    return;
                }
                switch (mtf.Type)
                {
                    // Returning here also leaves the existing finish callback in place.
                    case MusicTrackFade.FadeType.Fadein:
                        //There is also a fadein. Do nothing
                        return;
                    case MusicTrackFade.FadeType.Fadeout:
                        //There is a fadout on-going. Retain the music track and do fade-in
                        var go = musicTrack.Source.gameObject;
                        // The fade-out is replaced so its finish callback can no longer stop and
                        // remove this track. A new fade-in restarts from 0; a zero duration sets the volume directly.
                        Destroy(mtf);

                        // Any duration other than zero gets a fade component, whose Start resets
                        // the volume to 0 before rising to the current player Volume.
                        if (Math.Abs(fadeinDuration) > float.Epsilon)
                        {
                            var fade = go.AddComponent<MusicTrackFade>();
                            fade.Type = MusicTrackFade.FadeType.Fadein;
                            fade.Duration = fadeinDuration;
                            fade.Source = musicTrack.Source;
                            fade.TargetVolume = Volume;
                            fade.OnFadeFinished = null;
                        }
                        else
                        {
                            musicTrack.Source.volume = Volume;
                        }

                        // The new callback replaces the one given when the track was first
                        // started.
                        musicTrack.OnMusicTrackFinished = onMusicTrackFinished;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                return;
            }

            var audioGo = new GameObject("Playing " + clipName);
            audioGo.transform.SetParent(transform);
            audioGo.transform.localPosition = Vector3.zero;
            var audioSource = audioGo.AddComponent<AudioSource>();
            audioSource.clip = AudioClipGroups[group].GetClip(clipName);
            audioSource.loop = loop;
            // The volume starts at 0 before Play so a fade-in begins from silence; the else branch
            // below jumps straight to Volume.
            audioSource.volume = 0;
            audioSource.Play();
            // The track is registered before the fade is attached, so IsMusicPlaying reports it at
            // once, even while it is still silent.
            PlayingMusicTracks.Add(new MusicTrack(audioSource, group, clipName, onMusicTrackFinished));

            if (Math.Abs(fadeinDuration) > float.Epsilon)
            {
                var fade = audioGo.AddComponent<MusicTrackFade>();
                fade.Type = MusicTrackFade.FadeType.Fadein;
                fade.Duration = fadeinDuration;
                fade.Source = audioSource;
                fade.TargetVolume = Volume;
                fade.OnFadeFinished = null;
            }
            else
            {
                audioSource.volume = Volume;
            }
        }

        public void PlayMusic(MusicGroup group, string clipName, bool loop, Action onMusicTrackFinished = null)
        {
            // A duration of 0 makes FadeinMusic set the volume directly instead of fading.
            FadeinMusic(group, clipName, 0, loop, onMusicTrackFinished);
        }

        public void FadeoutMusic(MusicGroup group, string musicTrackName, float fadeoutDuration)
        {
            if (!Ready)
            {
                Debug.LogWarning("Play clip " + musicTrackName + " failed because the clips are not loaded yet!");
                return;
            }

            if (!PlayingMusicTracks.MyAny(mt => mt.Group == group && mt.AudioClipName == musicTrackName))
            {
                Debug.LogWarning("Stop clip " + musicTrackName + " failed because the clip is not playing!");
                return;
            }

            // The matching track is found by the same group and clip-name key that FadeinMusic
            // uses.
            var musicTrack = PlayingMusicTracks.MyFirst(mt => mt.Group == group && mt.AudioClipName == musicTrackName);
            if (Math.Abs(fadeoutDuration) > float.Epsilon)
            {
                var fade = musicTrack.Source.gameObject.AddComponent<MusicTrackFade>();
                fade.Type = MusicTrackFade.FadeType.Fadeout;
                fade.Duration = fadeoutDuration;
                // The fade-out starts from the player Volume, not from the source's current
                // volume; a track still fading in jumps to Volume first.
                fade.FadeoutStartVolume = Volume;
                fade.Source = musicTrack.Source;
                // The closure captures this track, so cleanup targets it even if other tracks are
                // added or removed meanwhile.
                fade.OnFadeFinished = () =>
                {
                    musicTrack.Source.Stop();
                    musicTrack.Finished();
                    PlayingMusicTracks.Remove(musicTrack);
                    Destroy(musicTrack.Source.gameObject);
                };
            }
            else
            {
                // A zero duration does the same cleanup as the fade callback, but immediately.
                musicTrack.Source.Stop();
                musicTrack.Finished();
                PlayingMusicTracks.Remove(musicTrack);
                Destroy(musicTrack.Source.gameObject);
            }
        }

        public void StopMusic(MusicGroup group, string musicTrackName)
        {
            FadeoutMusic(group, musicTrackName, 0);
        }

        public void StopAll()
        {
            // The group and name pairs are copied first, because StopMusic removes entries from
            // PlayingMusicTracks while this loop runs.
            var allpTracks = PlayingMusicTracks.MySelect(mt => new global::Common.Assets.Scripts.Common.Tuple<MusicGroup, string>(mt.Group, mt.AudioClipName)).MyToList();
            foreach (var ptr in allpTracks)
            {
                StopMusic(ptr.Item1, ptr.Item2);
            }
        }

        public void FadeoutAll(float fadeoutDuration)
        {
            var allpTracks = PlayingMusicTracks.MySelect(mt => new global::Common.Assets.Scripts.Common.Tuple<MusicGroup, string>(mt.Group, mt.AudioClipName)).MyToList();
            foreach (var ptr in allpTracks)
            {
                FadeoutMusic(ptr.Item1, ptr.Item2, fadeoutDuration);
            }
        }

        /// <summary>
        /// Every tracked source jumps to the new volume. Fade-ins are retargeted so they stop at
        /// the new level and not the old one.
        /// </summary>
        public void SetVolume(float volume)
        {
            Volume = volume;
            foreach (var pmt in PlayingMusicTracks)
            {
                pmt.Source.volume = volume;
                var mtf = pmt.Source.GetComponent<MusicTrackFade>();
                if (mtf != null && mtf.Type == MusicTrackFade.FadeType.Fadein)
                {
                    mtf.TargetVolume = volume;
                }
            }
        }

        /// <summary>
        /// Persists the on/off choice that Awake reads back on the next launch.
        /// </summary>
        public void Switch(bool on)
        {
            if (on)
            {
                SetVolume(1.0f);
                PlayerPrefs.SetInt("MusicOn", 1);
            }
            else
            {
                SetVolume(0.0f);
                PlayerPrefs.SetInt("MusicOn", 0);
            }
        }

        /// <summary>
        /// Ties a playing AudioSource to its group and clip-name key, plus an optional callback
        /// that runs when the track finishes or is stopped.
        /// </summary>
        public class MusicTrack
        {
            public AudioSource Source;
            public MusicGroup Group;
            public string AudioClipName;
            public Action OnMusicTrackFinished;

            public MusicTrack(AudioSource source, MusicGroup group, string clipName, Action onMusicTrackFinished = null)
            {
                Source = source;
                Group = group;
                AudioClipName = clipName;
                OnMusicTrackFinished = onMusicTrackFinished;
            }
            public bool IsLoop()
            {
                return Source.loop;
            }

            public bool IsPlaying()
            {
                return Source.isPlaying;
            }

            /// <summary>
            /// Invoked on natural end, fade-out end and immediate stop; a null callback is skipped.
            /// </summary>
            public void Finished()
            {
                if (OnMusicTrackFinished != null)
                {
                    OnMusicTrackFinished();
                }
            }
        }

        public enum MusicGroup
        {
            GamePlay,
            Menu
        };
    }
}
