using System;
using SellaRo.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    /// <summary>
    /// Gold bought with diamonds; names come from the type, and amounts from the PurchaseCommon
    /// maps.
    /// </summary>
    public class ProductGoldPack : IDiamondExchangeProduct, IMarketPlaceProduct
    {
        public ProductGoldPack(PurchaseCommon.ExchangeProductType productType)
        {
            ProductType = productType;
        }

        public PurchaseCommon.ExchangeProductType ProductType { get; private set; }

        public string ProductName
        {
            get
            {
                switch (ProductType)
                {
                    case PurchaseCommon.ExchangeProductType.GoldPackSmall:
                        return "Small Gold Pack";

                    case PurchaseCommon.ExchangeProductType.GoldPackMedium:
                        return "Medium Gold Pack";

                    case PurchaseCommon.ExchangeProductType.GoldPackLarge:
                        return "Large Gold Pack";

                    case PurchaseCommon.ExchangeProductType.GoldPackSuper:
                        return "Super Gold Pack";

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public string ProductPrice { get { return PurchaseCommon.ExchangeProductPriceMap[ProductType].ToString(); } }

        /// <summary>
        /// The gold shown includes the bonus.
        /// </summary>
        public string ProductContents
        {
            get
            {
                return string.Format("{0} Gold",
                    PurchaseCommon.ExchangeProductContentMap[ProductType] + BonusAmount);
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
