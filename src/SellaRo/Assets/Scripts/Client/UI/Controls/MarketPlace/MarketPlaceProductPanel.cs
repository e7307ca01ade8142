/*
 * Base for all marketplace tiles. Subclasses fill the UI and store the product in Setup, and the
 * shared Buy button raises BuyClicked with that stored product.
 */
using System;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    public abstract class MarketPlaceProductPanel : MonoBehaviour
    {
        public Button ButtonBuy;
        public TMP_Text ProductName;

        /// <summary>
        /// Set by Setup. A Buy click passes whatever is stored here.
        /// </summary>
        public IMarketPlaceProduct Product;

        public event Action<IMarketPlaceProduct> BuyClicked;

        private void Start()
        {
            ButtonBuy.onClick.AddListener(OnButtonBuyClicked);
        }

        private void OnButtonBuyClicked()
        {
            if (BuyClicked != null)
            {
                BuyClicked(Product);
            }
        }

        public abstract void Setup(IMarketPlaceProduct product);
    }
}
