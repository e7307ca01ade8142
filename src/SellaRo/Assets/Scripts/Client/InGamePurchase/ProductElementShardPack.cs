/*
 * Describes an element shard pack sold for diamonds, with one instance per pack size. Name and
 * icon come from the exchange product type, while price, contents and bonus are looked up in
 * shared PurchaseCommon tables keyed by that type. Only the three shard pack types are handled;
 * any other type makes the name, contents and bonus properties throw ArgumentOutOfRangeException.
 */
using System;
using SellaRo.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    public class ProductElementShardPack : IDiamondExchangeProduct, IMarketPlaceProduct
    {
        public ProductElementShardPack(PurchaseCommon.ExchangeProductType productType)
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
                    case PurchaseCommon.ExchangeProductType.ElementShardPackSmall:
                        return "Small Element Shard Pack";

                    case PurchaseCommon.ExchangeProductType.ElementShardPackMedium:
                        return "Medium Element Shard Pack";

                    case PurchaseCommon.ExchangeProductType.ElementShardPackLarge:
                        return "Large Element Shard Pack";

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Shown as the raw table value turned into text, with no currency formatting.
        /// </summary>
        public string ProductPrice { get { return PurchaseCommon.ExchangeProductPriceMap[ProductType].ToString(); }}

        public string ProductContents
        {
            get
            {
                switch (ProductType)
                {
                    case PurchaseCommon.ExchangeProductType.ElementShardPackSmall:
                    case PurchaseCommon.ExchangeProductType.ElementShardPackMedium:
                    case PurchaseCommon.ExchangeProductType.ElementShardPackLarge:

                        // The shown count includes the bonus: 500 base plus 50 bonus reads "550
                        // Element Shards".
                        return string.Format(
                            "{0} Element Shards", 
                            PurchaseCommon.ExchangeProductContentMap[ProductType] 
                                + PurchaseCommon.ExchangeProductBonusContentMap[ProductType]
                        );

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public string BonusContents
        {
            get
            {
                switch (ProductType)
                {
                    case PurchaseCommon.ExchangeProductType.ElementShardPackSmall:
                    case PurchaseCommon.ExchangeProductType.ElementShardPackMedium:
                    case PurchaseCommon.ExchangeProductType.ElementShardPackLarge:

                        // A missing or zero bonus entry gives no label instead of "0% More".
                        if (!PurchaseCommon.ExchangeProductBonusContentMap.ContainsKey(ProductType) ||
                           PurchaseCommon.ExchangeProductBonusContentMap[ProductType] == 0)
                        {
                            return string.Empty;
                        }
                        else
                        {
                            // Percent of the base, truncated: a bonus of 50 over a base of 300
                            // gives 16.66…, shown as "16% More".
                            int percent = (int)((float)PurchaseCommon.ExchangeProductBonusContentMap[ProductType] /
                                                 (float)PurchaseCommon.ExchangeProductContentMap[ProductType] * 100);
                            return string.Format("{0}% More", percent);
                        }

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public string IconName
        {
            // The enum member name, such as ElementShardPackSmall, serves as the icon name.
            get { return ProductType.ToString(); }
        }
    }
}
