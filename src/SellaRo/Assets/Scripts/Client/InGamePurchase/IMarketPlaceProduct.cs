namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    /// <summary>
    /// What a shop tile shows for one product: its name, price, contents, bonus label and the
    /// name of its icon under the market place product textures.
    /// </summary>
    public interface IMarketPlaceProduct
    {
        string ProductName { get; }
        string ProductPrice { get; }
        string ProductContents { get; }

        /// <summary>
        /// Empty when the product carries no bonus.
        /// </summary>
        string BonusContents { get; }

        string IconName { get; }
    }
}
