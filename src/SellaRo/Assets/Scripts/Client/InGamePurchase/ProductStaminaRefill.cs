using SellaRo.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    /// <summary>
    /// A stamina refill bought with diamonds; its price and contents come from the PurchaseCommon
    /// maps.
    /// </summary>
    public class ProductStaminaRefill : IDiamondExchangeProduct, IMarketPlaceProduct
    {
        public PurchaseCommon.ExchangeProductType ProductType
        {
            get { return PurchaseCommon.ExchangeProductType.StaminaRefill; }
        }

        public string ProductName
        {
            get { return "Stamina Refill"; }
        }

        public string ProductPrice { get { return PurchaseCommon.ExchangeProductPriceMap[ProductType].ToString(); } }

        public string ProductContents
        {
            get { return string.Format("{0} x Stamina Refill", PurchaseCommon.ExchangeProductContentMap[ProductType]); }
        }

        /// <summary>
        /// A refill has no bonus.
        /// </summary>
        public string BonusContents
        {
            get { return string.Empty; }
        }

        public string IconName
        {
            get { return ProductType.ToString(); }
        }
    }
}
