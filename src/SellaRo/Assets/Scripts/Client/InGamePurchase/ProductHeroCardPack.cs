using System;
using SellaRo.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    /// <summary>
    /// A hero card pack bought with diamonds. Locked packs are still shown, under a lock that
    /// tells the campaign level that unlocks them.
    /// </summary>
    public class ProductHeroCardPack : IDiamondExchangeProduct, IMarketPlaceProduct
    {
        /// <summary>
        /// The shop passes its campaign check as <paramref name="locked"/>: true while the player
        /// has not yet finished the level named on the pack's lock.
        /// </summary>
        public ProductHeroCardPack(PurchaseCommon.ExchangeProductType productType, bool locked)
        {
            ProductType = productType;
            Locked = locked;
        }

        public PurchaseCommon.ExchangeProductType ProductType { get; private set; }

        public bool Locked { get; private set; }

        public string ProductName
        {
            get
            {
                switch (ProductType)
                {
                    case PurchaseCommon.ExchangeProductType.CardPackSmall:
                        return "Small Hero Pack";

                    case PurchaseCommon.ExchangeProductType.CardPackMedium:
                        return "Medium Hero Pack";

                    case PurchaseCommon.ExchangeProductType.CardPackLarge:
                        return "Large Hero Pack";

                    case PurchaseCommon.ExchangeProductType.CardPackSuper:
                        return "Super Hero Pack";

                    case PurchaseCommon.ExchangeProductType.CardPackUltra:
                        return "Ultra Hero Pack";

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public string ProductPrice { get { return PurchaseCommon.ExchangeProductPriceMap[ProductType].ToString(); } }

        /// <summary>
        /// The card count shown includes the bonus cards.
        /// </summary>
        public string ProductContents
        {
            get
            {
                return string.Format("{0} Hero Cards",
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
