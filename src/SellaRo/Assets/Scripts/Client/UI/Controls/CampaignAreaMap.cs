/*
 * Lays out one campaign map. Awake gathers the level anchors among the children, and Start puts a
 * level item prefab on each one, then places or hides the fog depending on the player's progress.
 * Daily maps use the user's DailyCampaign level, while other maps compare the user's Campaign race
 * and level with this map's Race. The fog is hidden on a passed map or on a daily map at level 0,
 * moved to the current level's anchor plus Fog1OffsetY on the current map, and otherwise left
 * where the scene placed it.
 */
using System.Collections.Generic;
using System.Linq;

using Common.Assets.Scripts.Common;

using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    public class CampaignAreaMap : MonoBehaviour
    {
        public RectTransform Fog1;
        public int Fog1OffsetY;
        public int Fog2OffsetY;
        public GlobalCommon.CampaignRace Race;

        /// <summary>
        /// Filled in Awake so Start can rely on it; by default GetComponentsInChildren includes
        /// only active anchors.
        /// </summary>
        private List<CampaignLevelAnchor> _levelAnchors = new List<CampaignLevelAnchor>();
        // Use this for initialization
        void Awake()
        {
            _levelAnchors = GetComponentsInChildren<CampaignLevelAnchor>().ToList();
        }
        void Start()
        {
            foreach (var levelAnchor in _levelAnchors)
            {
                global::Scripts.Client.Common.ResourceManager.InstantiateRectTransformPrefab(
                    "Menu",
                    "Screens/MainScreen/Controls/CampaignLevelItem",
                    levelAnchor.gameObject,
                    Vector2.zero);
            }

            // Race values from DailyMonday on are treated as daily campaigns, which rely on this
            // enum's order.
            if (Race >= GlobalCommon.CampaignRace.DailyMonday)
            {
                // Level 0 hides the fog entirely.
                if (global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData.DailyCampaign.LevelOrder == 0)
                    Fog1.gameObject.SetActive(false);
                else
                {
                    // First throws if no anchor has the current LevelOrder, so every reachable
                    // level needs an anchor.
                    var currentLevelAnchor = _levelAnchors.First(item => item.LevelOrder ==
                        global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData.DailyCampaign.LevelOrder);
                    var anchorY = currentLevelAnchor.GetComponent<RectTransform>().anchoredPosition.y;
                    // Only y moves, so an anchor at y -400 with Fog1OffsetY 150 puts the fog at
                    // -250.
                    Fog1.anchoredPosition = new Vector2(Fog1.anchoredPosition.x, anchorY + Fog1OffsetY);
                }
            }
            else
            {
                // A user already on a later race has passed this map, so its fog is hidden.
                if (global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData.Campaign.Race > Race)
                    Fog1.gameObject.SetActive(false);


                // On a race earlier than this map, neither branch runs and the fog keeps its scene
                // position.
                if (global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData.Campaign.Race == Race)
                {
                    var currentLevelAnchor = _levelAnchors.First(item => item.LevelOrder ==
                        global::Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserData.Campaign.LevelOrder);
                    var anchorY = currentLevelAnchor.GetComponent<RectTransform>().anchoredPosition.y;
                    Fog1.anchoredPosition = new Vector2(Fog1.anchoredPosition.x, anchorY + Fog1OffsetY);
                }
            }
        }
    }
}
