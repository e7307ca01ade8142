/*
 * Mythril reward tile showing "x quantity", with Merge summing later mythril rewards into the
 * shown total.
 */
using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards
{
    public class CampaignFightEndRewardMythril : CampaignFightEndReward
    {
        private int _mythrilQuantity;

        public override void SetReward(ClientRewardBase reward)
        {
            _mythrilQuantity = (reward as ClientRewardMythril).Quantity;
            Quantity.text = string.Format("x {0}", _mythrilQuantity);
        }

        public override void Merge(ClientRewardBase reward)
        {
            if (reward is ClientRewardMythril)
            {
                // Other reward types leave the total unchanged; 2 merged with 4 shows "x 6".
                _mythrilQuantity += (reward as ClientRewardMythril).Quantity;
                Quantity.text = string.Format("x {0}", _mythrilQuantity);
            }
        }
    }
}
