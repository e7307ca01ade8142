/*
 * Builds a name-to-clip lookup from the Clips list when the component wakes, so clips can be
 * fetched by name. GetClip returns null for names that are not in the map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Audio
{
    public class AudioClipGroup : MonoBehaviour
    {
        public List<AudioClip> Clips = new List<AudioClip>();

        private readonly Dictionary<string, AudioClip> _clipMap = new Dictionary<string, AudioClip>();

        private void Awake()
        {
            foreach (var audioClip in Clips)
            {
                // Clip names must be unique within a group, and a duplicate aborts Awake.
                if (_clipMap.ContainsKey(audioClip.name))
                    throw new Exception(string.Format("You can't have two audio clips with same name ({0}) in the group",
                        audioClip.name));
                _clipMap.Add(audioClip.name, audioClip);
            }
        }

        /// <summary>
        /// Only clips present in Clips when Awake ran can be found.
        /// </summary>
        public AudioClip GetClip(string clipName)
        {
            return _clipMap.ContainsKey(clipName) ? _clipMap[clipName] : null;
        }
    }
}
