namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    /// <summary>
    /// A reward bought with diamonds; DiamondCost is taken from the user when it is rewarded.
    /// </summary>
    public interface IDiamondExchanged
    {
        int DiamondCost { get; set; }
    }
}
