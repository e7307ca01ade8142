/*
 * Diamond reward tile that shows "x quantity" and adds up further diamond rewards merged into it.
 */
using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards
{
    class CampaignFightEndRewardDiamond : CampaignFightEndReward
    {
        private int _diamondQuantity;

        public override void SetReward(ClientRewardBase reward)
        {
            // Expects a ClientRewardDiamond; the stored total seeds later merges.
            this._diamondQuantity = (reward as ClientRewardDiamond).Quantity;
            Quantity.text = string.Format("x {0}", (reward as ClientRewardDiamond).Quantity);
        }

        public override void Merge(ClientRewardBase reward)
        {
            if (reward is ClientRewardDiamond)
            {
                // Non-diamond rewards are ignored; 5 merged with 3 shows "x 8".
                _diamondQuantity += (reward as ClientRewardDiamond).Quantity;
                Quantity.text = string.Format("x {0}", _diamondQuantity);
            }
        }
    }
}
