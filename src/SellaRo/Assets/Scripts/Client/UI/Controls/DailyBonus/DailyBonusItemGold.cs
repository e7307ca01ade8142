/*
 * Shows a gold reward's amount as an x-prefixed number, taken from any of the three Setup sources.
 */
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common;
using TMPro;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus
{
    public class DailyBonusItemGold : DailyBonusItem
    {
        public TMP_Text QuantityText;

        public override void Setup(ClientRewardBase reward)
        {
            var gold = reward as ClientRewardGold;
            QuantityText.text = string.Format("x{0}", gold.Quantity);
        }

        /// <summary>
        /// The bonus type is ignored. A zero quantity hides the label object, while a non-zero
        /// quantity such as 250 shows as x250.
        /// </summary>
        public override void Setup(Scripts.Common.DailyBonus.DailyBonusType dailyBonusType, int quantity)
        {
            if (quantity == 0)
                QuantityText.gameObject.SetActive(false);
            else
                QuantityText.text = string.Format("x{0}", quantity);
        }

        /// <summary>
        /// Pending rewards always write the label, so a zero quantity appears as x0.
        /// </summary>
        public override void Setup(UserPendingRewardData pendingRewardData)
        {
            QuantityText.text = string.Format("x{0}", pendingRewardData.Quantity);
        }
    }
}
