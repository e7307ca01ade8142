/*
 * Shows a button that loads every AudioClip from the asset bundle named by AssetBundleName through
 * ResourceManager. The clips are stored in Clips when the callback delivers them.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Tests
{
    public class TestLoadAssetAsync : MonoBehaviour
    {
        public AudioClip[] Clips;

        public string AssetBundleName = "Music";

        // Use this for initialization
        private void Start()
        {

        }

        private void OnGUI()
        {
            if (GUILayout.Button("Load audio clips"))
            {
                ResourceManager.LoadAllAssetsAsync<AudioClip>(AssetBundleName, string.Empty, (clips) =>
                    {
                        // Each completed load replaces the whole array.
                        this.Clips = clips;
                    });
            }
        }
    }
}
