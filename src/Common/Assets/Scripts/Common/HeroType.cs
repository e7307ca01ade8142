namespace Common.Assets.Scripts.Common
{
    /// <summary>
    /// Fighting style of a hero; Warrior and Thief fight in melee, Archer and Mage at range. Stored
    /// as its int value.
    /// </summary>
    public enum HeroType
    {
        Warrior,
        Archer,
        Mage,
        Thief
    }
}
