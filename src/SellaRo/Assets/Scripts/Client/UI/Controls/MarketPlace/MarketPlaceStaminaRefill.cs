/*
 * Fills a marketplace tile for a stamina refill priced in diamonds. It shows only the name,
 * diamond-tagged price and icon, with no contents or bonus fields.
 */
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.Common;
using Scripts.Client.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    public class MarketPlaceStaminaRefill : MarketPlaceProductPanel
    {
        public TMP_Text DiamondPrice;
        public Image ProductIcon;

        public override void Setup(IMarketPlaceProduct product)
        {
            Product = product;

            ProductName.text = Product.ProductName;
            // Same prefix as the pack panels: the diamond sprite tag, a space, then the price
            // string.
            DiamondPrice.text = string.Format("{0} {1}", InlineSpritesHelper.SetSizeAndVerticalOffset(InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Diamond), 150, -0.15f), product.ProductPrice);
            ProductIcon.sprite = ResourceManager.LoadAsset<Sprite>("Menu", "Common/Textures/MarketPlaceProducts/" + product.IconName);
        }
    }
}
