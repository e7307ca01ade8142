/*
 * Gold reward tile showing "x quantity"; Merge adds later gold rewards to the shown total.
 */
using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards
{
    public class CampaignFightEndRewardGold : CampaignFightEndReward
    {
        private int _goldQuantity;

        public override void SetReward(ClientRewardBase reward)
        {
            _goldQuantity = (reward as ClientRewardGold).Quantity;
            Quantity.text = string.Format("x {0}", _goldQuantity);
        }

        public override void Merge(ClientRewardBase reward)
        {
            // Any other reward type is ignored; 100 merged with 50 shows "x 150".
            if (reward is ClientRewardGold)
            {
                _goldQuantity += (reward as ClientRewardGold).Quantity;
                Quantity.text = string.Format("x {0}", _goldQuantity);
            }
        }
    }
}
