/*
 * Shows a hero card reward by driving a shared HeroCardUICommon display alongside an x-prefixed
 * quantity label. Every path passes -1, the Common tier and mostly false flags to
 * HeroCardUICommon.Setup, and only the name argument and the first flag change between paths. Two
 * extra methods show a card with no name and a hidden label.
 */
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common;
using Common.Assets.Scripts.Common;
using TMPro;
using UnityEngine;
using HeroTier = Common.Assets.Scripts.Common.HeroTier;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus
{
    public class DailyBonusItemHeroCard : DailyBonusItem
    {
        public HeroCardUICommon HeroCardUICommon;
        public TMP_Text QuantityText;
        
        public override void Setup(ClientRewardBase reward)
        {
            var heroCard = reward as ClientRewardHeroCard;
            
            QuantityText.text = string.Format("x{0}", heroCard.Quantity);
            // The card is identified by the reward's hero occupation name.
            HeroCardUICommon.Setup(heroCard.HeroData.OccupationName, -1, HeroTier.Common, false, false, false, false, false);
        }

        public override void Setup(Scripts.Common.DailyBonus.DailyBonusType dailyBonusType, int quantity)
        {
            if (quantity == 0)
                QuantityText.gameObject.SetActive(false);
            else
                QuantityText.text = string.Format("x{0}", quantity);
            // Daily bonus entries carry no hero, so an empty name is passed.
            HeroCardUICommon.Setup(string.Empty, -1, HeroTier.Common, false, false, false, false, false);
        }

        public override void Setup(UserPendingRewardData pendingRewardData)
        {
            if (pendingRewardData.Quantity == 0)
                QuantityText.gameObject.SetActive(false);
            else
                QuantityText.text = string.Format("x{0}", pendingRewardData.Quantity);
            // The pending reward's RewardTypeExtra string serves as the hero name here.
            HeroCardUICommon.Setup(pendingRewardData.RewardTypeExtra, -1, HeroTier.Common, false, false, false, false, false);
        }

        public void SetupOwnedHeroCard()
        {
            QuantityText.gameObject.SetActive(false);
            HeroCardUICommon.Setup(string.Empty, -1, HeroTier.Common, false, false, false, false, false);
        }

        public void SetupNewHeroCard()
        {
            QuantityText.gameObject.SetActive(false);
            // Differs from SetupOwnedHeroCard only in passing true as the first flag.
            HeroCardUICommon.Setup(string.Empty, -1, HeroTier.Common, true, false, false, false, false);
        }
    }
}
