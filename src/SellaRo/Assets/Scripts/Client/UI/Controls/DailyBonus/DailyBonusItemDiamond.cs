/*
 * Shows a diamond reward's amount as the letter x followed by the number, whichever of the three
 * Setup sources supplies it.
 */
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common;
using TMPro;
using DailyBonusType = SellaRo.Assets.Scripts.Common.DailyBonus.DailyBonusType;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus
{
    public class DailyBonusItemDiamond : DailyBonusItem
    {
        public TMP_Text QuantityText;
        
        public override void Setup(ClientRewardBase reward)
        {
            var diamond = reward as ClientRewardDiamond;
            QuantityText.text = string.Format("x{0}", diamond.Quantity);
        }

        /// <summary>
        /// The bonus type is not read here, and nothing is hidden: a quantity of 5 shows as x5 and
        /// a quantity of 0 shows as x0.
        /// </summary>
        public override void Setup(DailyBonusType dailyBonusType, int quantity)
        {
            QuantityText.text = string.Format("x{0}", quantity);
        }

        public override void Setup(UserPendingRewardData pendingRewardData)
        {
            QuantityText.text = string.Format("x{0}", pendingRewardData.Quantity);
        }
    }
}
