/*
 * Keeps one instance alive across scene loads. The first Awake keeps its GameObject, creates empty
 * stats and sets the FPS display from the debug panel setting. Any later instance destroys its own
 * GameObject.
 */
using SellaRo.Assets.Scripts.Client.Common.Helpers;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Common.PlayerStats
{
    public class PlayerStatsManager : MonoBehaviour
    {
        public static PlayerStatsManager Instance;
        public GamePlayStatsData LastGameStats;

        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                // Instance is assigned only after Initialize, so Instance is still null while
                // Initialize runs.
                DontDestroyOnLoad(gameObject);
                Initialize();
                Instance = this;
            }
        }

        private void Initialize()
        {
            LastGameStats = new GamePlayStatsData();
            this.SetShowFps(InGameDebugPanel.GetIsShowFps());
        }

        public void SetShowFps(bool showFps)
        {
            // Needs an FpsDisplay on the same GameObject; GetComponent returns null otherwise.
            this.GetComponent<FpsDisplay>().enabled = showFps;
        }
    }
}
