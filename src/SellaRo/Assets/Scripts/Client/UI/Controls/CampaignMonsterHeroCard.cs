/*
 * Shows one monster of a campaign level as a hero card. It keeps the monster data and passes the
 * occupation, level, tier and boss flag to the shared card setup, with the other four flags off.
 */
using Assets.Scripts.Client.GamePlay.Configs;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    public class CampaignMonsterHeroCard : MonoBehaviour
    {
        public HeroCardUICommon HeroCardUICommon;

        private LevelMonsterData _monsterData;

        public void SetMonsterData(LevelMonsterData monsterData)
        {
            _monsterData = monsterData;

            HeroCardUICommon.Setup(monsterData.OccupationName, monsterData.HeroLevel, monsterData.Tier, false, false, false, false, monsterData.IsBoss);
        }
    }
}
