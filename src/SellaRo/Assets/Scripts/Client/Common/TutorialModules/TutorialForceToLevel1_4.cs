/*
 * When the player taps this one-screen tutorial step, it opens the campaign level with LevelOrder
 * 4 by clicking that level's item.
 */
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using System.Linq;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialForceToLevel1_4 : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            var campaignPanel = MainScreen.Instance.GetSubPanel<CampaignPanel>(0);
            var anchors = campaignPanel.GetComponentsInChildren<CampaignLevelAnchor>().ToList();
            // First throws if no anchor under sub-panel 0 has LevelOrder 4, so the level anchors
            // must exist before this runs.
            var anchor = anchors.First(delegate(CampaignLevelAnchor a) { return a.LevelOrder == 4; });
            anchor.GetComponentInChildren<CampaignLevelItem>().OnItemClicked();
        }
    }
}
