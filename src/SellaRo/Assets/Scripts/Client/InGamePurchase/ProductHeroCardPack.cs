using System;
using SellaRo.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    /// <summary>
    /// A hero card pack bought with diamonds. Locked packs are still shown, under a lock that
    /// tells the campaign level that unlocks them.
    /// </summary>
    public class ProductHeroCardPack : DiamondExchangePack
    {
        /// <summary>
        /// The shop passes its campaign check as <paramref name="locked"/>: true while the player
        /// has not yet finished the level named on the pack's lock.
        /// </summary>
        public ProductHeroCardPack(PurchaseCommon.ExchangeProductType productType, bool locked)
            : base(productType)
        {
            Locked = locked;
        }

        public bool Locked { get; private set; }

        public override string ProductName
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

        protected override string ContentsName
        {
            get { return "Hero Cards"; }
        }
    }
}
