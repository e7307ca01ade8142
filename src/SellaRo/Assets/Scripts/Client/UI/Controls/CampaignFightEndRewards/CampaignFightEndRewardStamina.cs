/*
 * Shows a stamina reward in the fight-end reward list as an "x N" label. It keeps the running
 * amount so that later stamina rewards can be added to the same entry.
 */
using SellaRo.Assets.Scripts.Common.ClientRewards;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards
{
    class CampaignFightEndRewardStamina : CampaignFightEndReward
    {
        private int _staminaQuantity;

        public CampaignFightEndRewardStamina()
        {
        }

        public override void SetReward(ClientRewardBase reward)
        {
            _staminaQuantity = (reward as ClientRewardStamina).Stamina;

            Quantity.text = string.Format("x {0}", (reward as ClientRewardStamina).Stamina);
        }

        /// <summary>
        /// Rewards of any other type are ignored. A stamina reward adds to the stored amount, so 5
        /// then 3 shows "x 8".
        /// </summary>
        public override void Merge(ClientRewardBase reward)
        {
            if (reward is ClientRewardStamina)
            {
                _staminaQuantity += (reward as ClientRewardStamina).Stamina;
                Quantity.text = string.Format("x {0}", _staminaQuantity);
            }
        }
    }
}
