/*
 * Marks a map position with the campaign race and the 1-based level order that a CampaignLevelItem
 * under it reads to decide what to show.
 */
using static Common.Assets.Scripts.Common.GlobalCommon;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    public class CampaignLevelAnchor : MonoBehaviour
    {
        [Tooltip("The campaign race this button links to")]
        public CampaignRace Area;

        [Tooltip("The level order starts from 1")]
        public int LevelOrder;
    }
}
