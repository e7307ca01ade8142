/*
 * Hero card reward tile that shows the hero's card, a quantity and a glow when the card is new,
 * and sums later cards of the same occupation. It can move itself to another sorting layer through
 * its own Canvas.
 */
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;

using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards
{
    public class CampaignFightEndRewardHeroCard : CampaignFightEndReward
    {
        private int _heroCardQuantity;
        private string _heroOccupation;
        public HeroCardUICommon HeroCardUICommon;
        public GameObject NewCardGlow;

        void Start()
        {
        }

        /// <summary>
        /// Requires a Canvas on this object; overrideSorting lets that canvas use its own layer and
        /// order instead of its parent's.
        /// </summary>
        public override void SetSortingLayer(string sortingLayerName, int sortingOrder)
        {
            var canvas = GetComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingLayerName = sortingLayerName;
            canvas.sortingOrder = sortingOrder;
        }

        public override void SetReward(ClientRewardBase reward)
        {
            var rewardHero = reward as ClientRewardHeroCard;
            _heroCardQuantity = rewardHero.Quantity;
            _heroOccupation = rewardHero.HeroData.OccupationName;
            Quantity.text = string.Format("x {0}", _heroCardQuantity);
            var userHero = rewardHero.HeroData;
            HeroCardUICommon.Setup(userHero.OccupationName, -1, userHero.Tier, rewardHero.IsNew, false, false, false, false);
            // The glow follows the first reward's IsNew, and merged rewards do not change it.
            NewCardGlow.SetActive(rewardHero.IsNew);
        }

        public override void Merge(ClientRewardBase reward)
        {
            // Matching is by occupation name, so copies of the same hero merge into one tile.
            if (reward is ClientRewardHeroCard && ((ClientRewardHeroCard)reward).HeroData.OccupationName == _heroOccupation)
            {
                _heroCardQuantity += (reward as ClientRewardHeroCard).Quantity;
                Quantity.text = string.Format("x {0}", _heroCardQuantity);
            }
        }
    }
}
