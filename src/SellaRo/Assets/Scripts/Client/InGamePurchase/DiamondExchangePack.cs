using SellaRo.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    /// <summary>
    /// A pack bought with diamonds: its price, amount and bonus come from the PurchaseCommon maps.
    /// Each kind of pack gives its names.
    /// </summary>
    public abstract class DiamondExchangePack : IDiamondExchangeProduct, IMarketPlaceProduct
    {
        protected DiamondExchangePack(PurchaseCommon.ExchangeProductType productType)
        {
            ProductType = productType;
        }

        public PurchaseCommon.ExchangeProductType ProductType { get; private set; }

        public abstract string ProductName { get; }

        public string ProductPrice { get { return PurchaseCommon.ExchangeProductPriceMap[ProductType].ToString(); } }

        /// <summary>
        /// The amount shown includes the bonus.
        /// </summary>
        public string ProductContents
        {
            get
            {
                return string.Format("{0} {1}",
                    PurchaseCommon.ExchangeProductContentMap[ProductType] + BonusAmount, ContentsName);
            }
        }

        /// <summary>
        /// The bonus as a whole percent of the base amount, rounded down; empty when there is none.
        /// </summary>
        public string BonusContents
        {
            get
            {
                if (BonusAmount == 0)
                {
                    return string.Empty;
                }
                int percent = (int)((float)BonusAmount / (float)PurchaseCommon.ExchangeProductContentMap[ProductType] * 100);
                return string.Format("{0}% More", percent);
            }
        }

        public string IconName
        {
            get { return ProductType.ToString(); }
        }

        /// <summary>
        /// What the pack holds, shown after the amount (e.g. "Gold").
        /// </summary>
        protected abstract string ContentsName { get; }

        private int BonusAmount
        {
            get
            {
                int bonus;
                return PurchaseCommon.ExchangeProductBonusContentMap.TryGetValue(ProductType, out bonus) ? bonus : 0;
            }
        }
    }
}
