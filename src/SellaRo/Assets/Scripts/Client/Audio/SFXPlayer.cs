/*
 * Plays short sound effects from several named clip groups through a scene-persistent singleton.
 * Each play adds a new AudioSource component to this GameObject and records it with an age
 * counter. Update ages these records and destroys the sources once they stop playing or pass 30
 * seconds. A caller can ask for the volume to be lowered when the same clip was started very
 * recently, which keeps overlapping repeats quieter. Initialize loads the groups and checks that
 * clip names are unique across all of them; until it runs, play calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Audio
{
    public class SFXPlayer : MonoBehaviour
    {
        private class PlayedSfx
        {
            public AudioSource AudioSource;
            public string ClipName;
            public float PlayedTime;
        }

        /// <summary>
        /// Window in seconds within which a repeat of the same clip counts as a conflict.
        /// </summary>
        public const float SfxPlayedConflictThreshold = 0.05f;
        public const float VolumeScaleWhenConflict = 0.2f;

        public float OverallVolume { get; private set; }

        /// <summary>
        /// One record per started effect, kept until Update destroys its source.
        /// </summary>
        private readonly List<PlayedSfx> _playedSfxs = new List<PlayedSfx>();   

        public Dictionary<SfxGroup, AudioClipGroup> AudioClipGroups = new Dictionary<SfxGroup, AudioClipGroup>();
        public bool Ready { get; private set; }

        public static SFXPlayer Instance = null;

        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);

            // register as the singleton instance
            Instance = this;

            // As with music, the stored flag gives an overall volume of only 1 or 0.
            OverallVolume = PlayerPrefs.GetInt("SfxOn", 1) == 1 ? 1.0f : 0;
        }

        public void Switch(bool on)
        {
            if (on)
            {
                OverallVolume = 1.0f;
                PlayerPrefs.SetInt("SfxOn", 1);
            }
            else
            {
                OverallVolume = 0.0f;
                PlayerPrefs.SetInt("SfxOn", 0);
            }
        }

        public void Initialize()
        {
            LoadSfxAudioGroup("SfxGroup_GamePlayAbilities", SfxGroup.GamePlayAbilities);
            LoadSfxAudioGroup("SfxGroup_GamePlayCards", SfxGroup.GamePlayCards);
            LoadSfxAudioGroup("SfxGroup_GamePlayGem", SfxGroup.GamePlayGem);
            LoadSfxAudioGroup("SfxGroup_GamePlayHits", SfxGroup.GamePlayHits);
            LoadSfxAudioGroup("SfxGroup_GamePlayUnitBuff", SfxGroup.GamePlayUnitBuff);
            LoadSfxAudioGroup("SfxGroup_Voice", SfxGroup.Voice);
            LoadSfxAudioGroup("SfxGroup_UI", SfxGroup.UI);

            CheckForDuplicatedSfxNames();

            Ready = true;
        }

        public void PlayOneShot(SfxGroup group, string clipName, float volumeScale = 1f, bool scaleDownVolumeWhenConflict = false)
        {
            if (!Ready)
            {
                return;
            }

            if(!AudioClipGroups.ContainsKey(group))
            {
                return;
            }

            var audioClip = AudioClipGroups[group].GetClip(clipName);
            if(audioClip == null)
            {
                return;
            }

            // FirstOrDefault returns the oldest still-tracked play of this clip, so the conflict
            // test uses that play's age.
            var playedSfx = _playedSfxs.FirstOrDefault(ps => ps.ClipName == clipName);
            var source = gameObject.AddComponent<AudioSource>();
            // Example: a requested scale of 1, a prior play aged 0.02 s and OverallVolume 1 give a
            // final volume of 1 × 0.2 × 1 = 0.2; at 0.06 s the scale stays 1.
            if(playedSfx != null && scaleDownVolumeWhenConflict && playedSfx.PlayedTime < SfxPlayedConflictThreshold)
                volumeScale *= VolumeScaleWhenConflict;
            _playedSfxs.Add(new PlayedSfx()
            {
                AudioSource = source,
                ClipName = clipName,
                PlayedTime = 0
            });

            source.PlayOneShot(audioClip, volumeScale* OverallVolume);
        }
        /// <summary>
        /// Searches every group for the name and plays the first match. The cross-group uniqueness
        /// check in Initialize keeps the match unambiguous.
        /// </summary>
        public void PlayOneShot(string clipName, float volumeScale = 1f, bool scaleDownVolumeWhenConflict = false)
        {
            if (!Ready)
            {
                return;
            }

            foreach (var audioClipGroup in AudioClipGroups.Values)
            {
                var audioClip = audioClipGroup.GetClip(clipName);
                if (audioClip != null)
                {
                    var playedSfx = _playedSfxs.FirstOrDefault(ps => ps.ClipName == clipName);
                    var source = gameObject.AddComponent<AudioSource>();
                    if (playedSfx != null && scaleDownVolumeWhenConflict && playedSfx.PlayedTime < SfxPlayedConflictThreshold)
                        volumeScale *= VolumeScaleWhenConflict;
                    _playedSfxs.Add(new PlayedSfx()
                    {
                        AudioSource = source,
                        ClipName = clipName,
                        PlayedTime = 0
                    });
                    source.PlayOneShot(audioClip, volumeScale * OverallVolume);
                    return;
                }
            }
        }

        private void LoadSfxAudioGroup(string groupPrefabPath, SfxGroup group)
        {
            var groupObj = global::Scripts.Client.Common.ResourceManager.InstantiatePrefab("Sfx", groupPrefabPath, gameObject, false);
            AudioClipGroups.Add(group, groupObj.GetComponent<AudioClipGroup>());
        }

        /// <summary>
        /// The comparison ignores case, so two clips whose names differ only in letter case in any
        /// groups also throw.
        /// </summary>
        private void CheckForDuplicatedSfxNames()
        {
            var allClipNames = new List<string>();
            foreach (var audioClipGroup in AudioClipGroups.Values)
            {
                foreach (var clip in audioClipGroup.Clips)
                {
                    if (allClipNames.Any(cn => cn.ToLower() == clip.name.ToLower()))
                    {
                        throw new Exception("You can't have two audio clips with the same name " + clip.name);
                    }
                    allClipNames.Add(clip.name);
                }
            }
        }

        private void Update()
        {
            var dt = Time.deltaTime; 
            foreach (var playedSfx in _playedSfxs)
            {
                playedSfx.PlayedTime += dt;
            }
            // The list is copied with ToList so the removals below do not disturb the query being
            // enumerated.
            var finishedClips = _playedSfxs.Where(s => !s.AudioSource.isPlaying || s.PlayedTime > 30).ToList();
            finishedClips.ForEach(fc =>
            {
                _playedSfxs.Remove(fc);
                // Only the AudioSource component is destroyed; the shared GameObject remains.
                Destroy(fc.AudioSource);
            });
        }

        public enum SfxGroup
        {
            GamePlayAbilities,
            GamePlayCards,
            GamePlayGem,
            GamePlayHits,
            GamePlayUnitBuff,
            Voice,
            UI
        }
    }
}
