/*
 * On tap, it sets NextPurchaseShowBackToInventoryTutorial on the shop panel at sub-panel 2, then
 * finds the hero card pack panel whose product is a CardPackSmall hero pack and presses its buy
 * button for the player.
 */
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using static SellaRo.Assets.Scripts.Common.PurchaseCommon;
using System.Linq;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialShopBuyHeroPack : TutorialOneScreen
    {
        protected override void OnUserFinished()
        {
            base.OnUserFinished();
            var onlineShopPanel = MainScreen.Instance.GetSubPanel<OnlineShopPanel>(2);
            onlineShopPanel.NextPurchaseShowBackToInventoryTutorial = true;
            var cards = onlineShopPanel.GetComponentsInChildren<MarketPlaceHeroCardPackPanel>().ToList();
            var panel = cards.FirstOrDefault(delegate(MarketPlaceHeroCardPackPanel hcp)
            {
                return hcp.Product is ProductHeroCardPack &&
                       (hcp.Product as ProductHeroCardPack).ProductType ==
                       ExchangeProductType.CardPackSmall;
            });
            // If no small pack is listed, nothing is bought, but the flag set above stays set.
            if (panel != null)
            {
                panel.ButtonBuy.onClick.Invoke();
            }
        }
    }
}
