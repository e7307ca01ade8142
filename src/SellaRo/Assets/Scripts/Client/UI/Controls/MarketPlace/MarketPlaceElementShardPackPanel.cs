/*
 * Fills a marketplace tile for an element shard pack priced in diamonds. It sets name, price,
 * contents, an optional bonus line and the icon. Buying goes through the base class's Buy button.
 */
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.Common;
using Scripts.Client.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    public class MarketPlaceElementShardPackPanel : MarketPlaceProductPanel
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
            // Prefixes the price with the diamond inline sprite tag, after passing 150 and -0.15
            // to SetSizeAndVerticalOffset, then a space. A price of "50" reads as the diamond icon
            // followed by " 50".
            DiamondPrice.text = string.Format("{0} {1}", InlineSpritesHelper.SetSizeAndVerticalOffset(InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Diamond), 150, -0.15f), product.ProductPrice);
            ContentsText.text = product.ProductContents;

            // A null or empty BonusContents hides the bonus area entirely.
            if (string.IsNullOrEmpty(product.BonusContents))
            {
                BonusContentsParent.gameObject.SetActive(false);
            }
            else
            {
                BonusContentsParent.gameObject.SetActive(true);
                BonusContentsText.text = product.BonusContents;
            }

            ProductIcon.sprite = ResourceManager.LoadAsset<Sprite>("Menu", "Common/Textures/MarketPlaceProducts/" + product.IconName);
        }
    }
}
