/*
 * Fills a marketplace tile for a gold pack priced in diamonds. It sets name, diamond-tagged price,
 * contents, an optional bonus line and an icon from the Menu bundle.
 */
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.Common;
using Scripts.Client.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    public class MarketPlaceGoldPackPanel : MarketPlaceProductPanel
    {
        public TMP_Text ContentsText;
        public GameObject BonusContentsParent;
        public TMP_Text BonusContentsText;
        public TMP_Text DiamondPrice;
        public Image ProductIcon;

        public override void Setup(IMarketPlaceProduct product)
        {
            Product = product;

            ProductName.text = Product.ProductName;
            // The price text is the diamond sprite tag, a space, then the product's price string
            // as given.
            DiamondPrice.text = string.Format("{0} {1}", InlineSpritesHelper.SetSizeAndVerticalOffset(InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Diamond), 150, -0.15f), product.ProductPrice);
            ContentsText.text = product.ProductContents;

            if (string.IsNullOrEmpty(product.BonusContents))
            {
                BonusContentsParent.gameObject.SetActive(false);
            }
            else
            {
                BonusContentsParent.gameObject.SetActive(true);
                BonusContentsText.text = product.BonusContents;
            }

            // The path is the fixed MarketPlaceProducts folder plus IconName, so an IconName of
            // "gold_small" loads "Common/Textures/MarketPlaceProducts/gold_small".
            ProductIcon.sprite = ResourceManager.LoadAsset<Sprite>("Menu", "Common/Textures/MarketPlaceProducts/" + product.IconName);
        }
    }
}
