/*
 * Fills a marketplace tile for a diamond-priced hero card pack and shows a lock button while the
 * pack is unavailable. Setup casts the product to ProductHeroCardPack and IDiamondExchangeProduct,
 * so any other product type throws InvalidCastException there. The exchange product type chooses
 * which card-preview prefab goes under HeroCardsParent. The same type also chooses the unlock
 * message shown when the lock is tapped.
 */
using System;
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    internal class MarketPlaceHeroCardPackPanel : MarketPlaceProductPanel
    {
        public TMP_Text ContentsText;
        public GameObject BonusContentsParent;
        public TMP_Text BonusContentsText;
        public TMP_Text DiamondPrice;
        public Button Lock;
        public Transform HeroCardsParent;

        public override void Setup(IMarketPlaceProduct product)
        {
            Product = product;

            ProductName.text = Product.ProductName;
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

            // Each Setup call adds another listener, so calling Setup again on the same panel
            // makes one click run OnLockClicked once per call.
            Lock.onClick.AddListener(OnLockClicked);

            // The lock button is visible only while the pack's Locked flag is true, and tapping it
            // explains the unlock condition.
            Lock.gameObject.SetActive(((ProductHeroCardPack)product).Locked);

            var type = ((IDiamondExchangeProduct)product).ProductType;

            var heroCardPack = string.Empty;
            // Maps pack size to a preview prefab path. The digit in the prefab name rises by one
            // per size step, from 3HeroCards for Small up to 7HeroCards for Ultra.
            switch (type)
            {
                case PurchaseCommon.ExchangeProductType.CardPackSmall:
                    heroCardPack = "Screens/MainScreen/Controls/Shop/3HeroCards";
                    break;
                case PurchaseCommon.ExchangeProductType.CardPackMedium:
                    heroCardPack = "Screens/MainScreen/Controls/Shop/4HeroCards";
                    break;
                case PurchaseCommon.ExchangeProductType.CardPackLarge:
                    heroCardPack = "Screens/MainScreen/Controls/Shop/5HeroCards";
                    break;
                case PurchaseCommon.ExchangeProductType.CardPackSuper:
                    heroCardPack = "Screens/MainScreen/Controls/Shop/6HeroCards";
                    break;
                case PurchaseCommon.ExchangeProductType.CardPackUltra:
                    heroCardPack = "Screens/MainScreen/Controls/Shop/7HeroCards";
                    break;
            }

            // Instantiates the chosen preview under HeroCardsParent with Vector2.zero as the
            // position argument. The returned object is not kept.
            var heroCards = ResourceManager.InstantiateRectTransformPrefab("Menu", heroCardPack, HeroCardsParent.gameObject, Vector2.zero);
        }

        private void OnLockClicked()
        {
            string text;
            // Product must be a ProductHeroCardPack for this cast. Large, Super and Ultra share
            // the 1-11 message, and any type outside the five sizes throws.
            switch (((ProductHeroCardPack)Product).ProductType)
            {
                case PurchaseCommon.ExchangeProductType.CardPackSmall:
                    text = "Unlocked after finishing campaign level 1-3.";
                    break;
                case PurchaseCommon.ExchangeProductType.CardPackMedium:
                    text = "Unlocked after finishing campaign level 1-6.";
                    break;
                case PurchaseCommon.ExchangeProductType.CardPackLarge:
                    text = "Unlocked after finishing campaign level 1-11.";
                    break;
                case PurchaseCommon.ExchangeProductType.CardPackSuper:
                    text = "Unlocked after finishing campaign level 1-11.";
                    break;
                case PurchaseCommon.ExchangeProductType.CardPackUltra:
                    text = "Unlocked after finishing campaign level 1-11.";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Shows the message in a popup whose only button is OK.
            ScreenStack.Instance.PopupNoCloseButton(text, "OK");
        }
    }
}
