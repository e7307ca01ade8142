namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    /// <summary>
    /// A single reward of one kind with one quantity.
    /// </summary>
    public interface IAtomReward
    {
        int TheQuantity { get; }
    }
}
