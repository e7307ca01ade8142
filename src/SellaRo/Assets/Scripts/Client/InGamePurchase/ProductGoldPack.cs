/*
 * Supplies the two texts the diamond pack base class leaves open: a display name for each of the
 * four gold pack types, and the word shown after the amount.
 */
using System;
using SellaRo.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    /// <summary>
    /// Gold bought with diamonds; names come from the type, and amounts from the PurchaseCommon
    /// maps.
    /// </summary>
    public class ProductGoldPack : DiamondExchangePack
    {
        public ProductGoldPack(PurchaseCommon.ExchangeProductType productType)
            : base(productType)
        {
        }

        public override string ProductName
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

                    // Any other type, such as a card pack type passed to the constructor, throws
                    // only when the name is read, not when the pack is built.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        protected override string ContentsName
        {
            // Follows the amount, so a base amount of 1000 with a bonus of 100 reads "1100 Gold".
            get { return "Gold"; }
        }
    }
}
