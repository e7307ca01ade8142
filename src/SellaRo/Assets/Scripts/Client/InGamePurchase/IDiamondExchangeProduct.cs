using SellaRo.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    /// <summary>
    /// A product bought with diamonds; its type keys the PurchaseCommon price and content maps
    /// and is what the exchange request sends to the server.
    /// </summary>
    public interface IDiamondExchangeProduct
    {
        PurchaseCommon.ExchangeProductType ProductType { get; }
    }
}
