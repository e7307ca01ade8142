using SellaRo.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    /// <summary>
    /// A stamina refill bought with diamonds; its price and contents come from the PurchaseCommon
    /// maps, where it has no bonus.
    /// </summary>
    public class ProductStaminaRefill : DiamondExchangePack
    {
        public ProductStaminaRefill()
            : base(PurchaseCommon.ExchangeProductType.StaminaRefill)
        {
        }

        public override string ProductName
        {
            get { return "Stamina Refill"; }
        }

        protected override string ContentsName
        {
            get { return "x Stamina Refill"; }
        }
    }
}
