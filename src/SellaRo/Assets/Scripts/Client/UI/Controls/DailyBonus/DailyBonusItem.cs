/*
 * Abstract Unity component whose three Setup overloads let each subclass fill its visuals from a
 * client reward, from a daily bonus type plus a quantity, or from pending reward data.
 */
using SellaRo.Assets.Scripts.Common.ClientRewards;
using DailyBonusType = SellaRo.Assets.Scripts.Common.DailyBonus.DailyBonusType;
using SellaRo.Assets.Scripts.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus
{
    public abstract class DailyBonusItem : MonoBehaviour
    {
        public abstract void Setup(ClientRewardBase reward);
        public abstract void Setup(DailyBonusType dailyBonusType, int quantity);
        public abstract void Setup(UserPendingRewardData pendingRewardData);
    }
}
