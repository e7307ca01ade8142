/*
 * Fixed tables for hero progression and pricing, keyed mostly by HeroTier or by level.
 * GetHeroCardPrice combines the tier's base value with the multiplier for the ability count, and
 * GetHeroLevelUpRequiredGold reads the private gold table for the next level. All lookups use the
 * dictionary indexer, so a key outside a table throws KeyNotFoundException.
 */
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Common.Hero;

namespace Common.Assets.Scripts.Common
{
  public class HeroConstants
  {
    public const short MaxHeroLevel = 30;

    public const int MaxAbilityCount = 4;

    public static Dictionary<HeroTier, int> HeroBaseValueMap = new Dictionary<HeroTier, int>
    {
      {HeroTier.Common, 50},
      {HeroTier.Rare, 100},
      {HeroTier.SuperRare, 200},
      {HeroTier.Legendary, 500}
    };

    public static Dictionary<int, float> HeroValueAbilityEnhanceMap = new Dictionary<int, float>
    {
      {0, 0.0f},
      {1, 0.1f},
      {2, 0.25f},
      {3, 0.5f},
      {4, 1f},
      {5, 1.7f},
      {6, 2.5f},
    };

    /// <summary>
    /// Has entries for Common, Rare and SuperRare only; Legendary has no entry here or in
    /// HeroTierUpRequiredElementShard.
    /// </summary>
    public static Dictionary<HeroTier, int> HeroTierUpLevelMap = new Dictionary<HeroTier, int>
    {
      {HeroTier.Common, 6},
      {HeroTier.Rare, 13},
      {HeroTier.SuperRare, 20},
    };


    /// <summary>
    /// Looks up currentLevel + 1, so level 1 costs 100 and level 29 costs 53000. At MaxHeroLevel 30
    /// the key 31 is absent and the lookup throws.
    /// </summary>
    public static int GetHeroLevelUpRequiredGold(int currentLevel)
    {
      return HeroLevelUpRequiredGoldMap[currentLevel + 1];
    }

    public static int GetHeroCardPrice(HeroTier tier, int level, int abilityCount)
    {
      var basePrice = HeroBaseValueMap[tier];
      // Example: Rare (100) at level 10 with two abilities (0.25) gives 100 × 1.25 × 10 = 1250.
      // The int cast truncates the float product toward zero, and abilityCount must be a key from
      // 0 to 6.
      var priceAfterLevelUp = basePrice*(1 + HeroValueAbilityEnhanceMap[abilityCount])*level;
      return (int) priceAfterLevelUp;
    }

    private static readonly Dictionary<int, int> HeroLevelUpRequiredGoldMap = new Dictionary<int, int>
    {
      {2, 100},
      {3, 135},
      {4, 180},
      {5, 250},
      {6, 330},
      {7, 450},
      {8, 600},
      {9, 820},
      {10, 1100},
      {11, 1400},
      {12, 1700},
      {13, 2150},
      {14, 2700},
      {15, 3400},
      {16, 4200},
      {17, 5300},
      {18, 6600},
      {19, 8200},
      {20, 10000},
      {21, 12000},
      {22, 14500},
      {23, 17000},
      {24, 20000},
      {25, 23500},
      {26, 28000},
      {27, 33000},
      {28, 39000},
      {29, 45000},
      {30, 53000},
    };
    
    /// <summary>
    /// the hero can tier up by upgrade to this value
    /// </summary>

    public static Dictionary<HeroTier, short> HeroTierUpRequiredElementShard = new Dictionary<HeroTier, short>
    {
      { HeroTier.Common, 10 },
      { HeroTier.Rare, 30 },
      { HeroTier.SuperRare, 100 }
    };

    /// <summary>
    /// Its 4 × 3 shape matches MaxAbilityCount by MaxHeroAbilityLevel. Rows after the first step by
    /// 5, e.g. 13, 18, 23, and they start at 6, 13 and 20, the same levels as HeroTierUpLevelMap.
    /// </summary>
    public static int[,] HeroSkillUpgradeRequireLevelMap = new int[4, 3]
    {
      {1, 4, 8},
      {6, 11, 16},
      {13, 18, 23},
      {20, 25, 30},
    };

    public static short[,] AbilityUpgradeMythrilRequirements =
    {
      {5, 10},
      {10, 20},
      {20, 30},
      {30, 50}
    };


  }
}
