namespace Common.Assets.Scripts.Common
{
    /// <summary>
    /// Hero rarity, stored as its int value. Original, Tier0 and Unknown all name the starting
    /// tier 0; each tier up adds one, so Tier + 1 is the next tier and (int)Tier is the number of
    /// open ability slots.
    /// </summary>
    public enum HeroTier
    {
        Original = 0,
        Tier0 = 0,
        Unknown = 0,
        Common = 1,
        Rare = 2,
        SuperRare = 3,
        Legendary = 4
    }
}
