/*
 * Fills a marketplace tile for a diamond pack with name, price, contents, an optional bonus line
 * and an icon. The price string is shown exactly as the product gives it, without the diamond
 * sprite prefix that the diamond-priced panels add. The icon is loaded from the Menu bundle by the
 * product's IconName.
 */
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.Common;
using Scripts.Client.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    public class MarketPlaceDiamondPackPanel : MarketPlaceProductPanel
    {
        public TMP_Text ContentsText;
        public GameObject BonusContentsParent;
        public TMP_Text BonusContentsText;
        public TMP_Text Price;
        public Image ProductIcon;

        public override void Setup(IMarketPlaceProduct product)
        {
            Product = product;

            ProductName.text = Product.ProductName;
            Price.text = Product.ProductPrice;
            ContentsText.text = product.ProductContents;

            // A null or empty BonusContents hides the whole bonus area instead of showing a blank
            // line.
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
