/*
 * Shows a mythril reward's amount as an x-prefixed number, following the same pattern as the gold
 * tile.
 */
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common;
using TMPro;
using DailyBonusType = SellaRo.Assets.Scripts.Common.DailyBonus.DailyBonusType;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus
{
    public class DailyBonusItemMythril : DailyBonusItem
    {
        public TMP_Text QuantityText;

        public override void Setup(ClientRewardBase reward)
        {
            var mythril = reward as ClientRewardMythril;
            QuantityText.text = string.Format("x{0}", mythril.Quantity);
        }

        /// <summary>
        /// A zero quantity hides the label object rather than writing x0, and the bonus type is not
        /// read.
        /// </summary>
        public override void Setup(DailyBonusType dailyBonusType, int quantity)
        {
            if (quantity == 0)
                QuantityText.gameObject.SetActive(false);
            else
                QuantityText.text = string.Format("x{0}", quantity);
        }

        /// <summary>
        /// Pending data writes the label unconditionally, so a quantity of 0 shows as x0.
        /// </summary>
        public override void Setup(UserPendingRewardData pendingRewardData)
        {
            QuantityText.text = string.Format("x{0}", pendingRewardData.Quantity);
        }
    }
}
