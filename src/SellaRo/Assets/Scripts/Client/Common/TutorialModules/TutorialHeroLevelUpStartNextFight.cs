/*
 * On tap, it finds the campaign level with LevelOrder 3 among the anchors under sub-panel 0 and
 * clicks its item, opening that level.
 */
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using System.Linq;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    class TutorialHeroLevelUpStartNextFight : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            var campaignPanel = MainScreen.Instance.GetSubPanel<CampaignPanel>(0);
            var anchors = campaignPanel.GetComponentsInChildren<CampaignLevelAnchor>().ToList();
            // First throws when no anchor has LevelOrder 3, so the campaign panel must already
            // hold its level anchors.
            var anchor = anchors.First(delegate(CampaignLevelAnchor a) { return a.LevelOrder == 3; });
            anchor.GetComponentInChildren<CampaignLevelItem>().OnItemClicked();
        }
    }
}
