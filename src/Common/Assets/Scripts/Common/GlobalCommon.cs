/*
 * Holds shared game definitions: enums for languages, campaign areas, leaderboards, fight states,
 * gem elements, user types and loot drops, plus constants for start-up resources, stamina, hero
 * abilities, and custom event, context and ad placement names. HeroOccupation writes some of these
 * enums, GemElement and CampaignRace among them, as integers, so their numeric values are part of
 * that binary format. GetCampaignLevelStarCount turns two fight outcome flags into a star rating,
 * and HeroUpgradeAbilityPointMap maps each hero tier to pairs of level and points.
 * GemElementExtensionMethods defines a five-element cycle over GemElement, and superiority,
 * inferiority and the secondary element are all read from it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Namespace must be exactly same for all project sides
/// </summary>
namespace Common.Assets.Scripts.Common
{
  /// <summary>
  /// Class must be exactly same for all project sides
  /// </summary>
  public class GlobalCommon
  {
    /// <summary>
    /// Attribute that attaches one text string to an enum member. Here the CampaignRace areas carry
    /// dotted key strings and GemElement.Gold carries the text Metal. Only some members are marked,
    /// so a reflection lookup on any other member finds no attribute.
    /// </summary>
    public class EnumDescription : Attribute
    {
      public string Description;

      public EnumDescription(string description)
      {
        Description = description;
      }
    }

    public enum AvailableLanguage
    {
      English,
      Chinese,
      ChineseTraditional,
      Russian
    }

    /// <summary>
    /// The area values 0 to 4 and the daily values 100 to 106 are set explicitly. HeroOccupation
    /// writes DropArea as its integer value, so renumbering a member changes how stored data is
    /// read back.
    /// </summary>
    public enum CampaignRace
    {
      [EnumDescription("UI.MainScreen.CampaignPanel.CampaignArea_Area1")]
      Area1 = 0,
      [EnumDescription("UI.MainScreen.CampaignPanel.CampaignArea_Area2")]
      Area2 = 1,
      [EnumDescription("UI.MainScreen.CampaignPanel.CampaignArea_Area3")]
      Area3 = 2,
      [EnumDescription("UI.MainScreen.CampaignPanel.CampaignArea_Area4")]
      Area4 = 3,
      [EnumDescription("UI.MainScreen.CampaignPanel.CampaignArea_Area5")]
      Area5 = 4,

      /// <summary>
      /// The daily entries run Monday to Sunday as 100 to 106, so each day's value is 100 plus its
      /// offset from Monday, e.g. DailyThursday = 100 + 3.
      /// </summary>
      DailyMonday = 100,
      DailyTuesday = 101,
      DailyWednesday = 102,
      DailyThursday = 103,
      DailyFriday = 104,
      DailySaturday = 105,
      DailySunday = 106
    }

    public enum LeaderboardType
    {
      DailyWinFight,
      DailyCardsGot,
      DailyTotalComboCount,
      WeeklyWinFight,
      WeeklyCardsGot,
      WeeklyTotalComboCount
    }

    public enum FightStatus
    {
      Started,
      Aborted,
      Finished
    }


    /// <summary>
    /// Members have implicit values from Gold = 0 through Void = 5, and HeroOccupation writes them
    /// as integers, so inserting or reordering members changes stored data. Void has no case in the
    /// extension methods below, so each of them throws when Void is the element being tested.
    /// </summary>
    public enum GemElement
    {
      [EnumDescription("Metal")]
      Gold,
      Wood,
      Water,
      Fire,
      Earth,
      Void
    }

    public const string AppleStoreUrl = "https://itunes.apple.com/app/heroes-of-elements/id1136062434?ls=1&mt=8";
    public const string GooglePlayStoreUrl = "http://play.google.com/store/apps/details?id=net.velderen.heroesofelements";

    public const string CustomEventUserLoginSuccess = "UserLoginSuccess";
    public const string CustomEventCampaignLevelEnter = "CampaignLevel_Enter";
    public const string CustomEventCampaignLevelDefeat = "CampaignLevel_Defeat";
    public const string CustomEventCampaignLevelFinish = "CampaignLevel_Finish";
    public const string CustomEventHeroLevelUp = "Hero_LevelUp";
    public const string CustomEventHeroTierUp = "Hero_TierUp";
    public const string CustomEventHeroSkillLevelUp = "Hero_SkillLevelUp";
    public const string CustomEventShopExchangeDiamond = "Shop_ExchangeDiamond";

    public const string TransactionContext = "StoreTransaction";
    public const string BattleDropContext = "AfterBattleItemDrop";
    public const string WatchAdsFreeGiftContext = "WatchAdsFreeGift";

    // user rewards and currencies
    public const string Diamond = "Diamond";

    // external service config
    public const string RewardedAdsPlacementId = "rewardedVideo";
    public const string FreeGiftAdsPlacementId = "freeGiftVideo";

    public const string UserIdPlayerPrefEntryName = "UserIdPlayerPref";
    public const string ShowFpsPrefEntryName = "ShowFps";
    public enum UserType
    {
      NormalUser = 0,
      DebugUser = 1,
      TestUser = 2,
    }

    public const int MaxNicknameLength = 15;

    /// <summary>
    /// With StaminaRefillTime at 30 minutes per point, going from 0 to this full value of 10 takes
    /// 10 × 30 minutes = 5 hours.
    /// </summary>
    public const short UserFullStamina = 10;

    public const int UserStartupGold = 200;
    public const int UserStartupDiamond = 0;
    public const int UserStartupMythril = 5;
    public const int UserStartupElementShard = 5;
    public const int NewUserId = -1;
    /// <summary>
    /// Counts the GemElement members other than Void. This matches the five per-element shard and
    /// defence fields used elsewhere.
    /// </summary>
    public const int ElementCount = 5;
    public const double UserStartupLuck = 1;

    public const double UserLuckIncrease = 0.02;

    /// <summary>
    /// The interval for character stamina recover. currently one character recover every 30
    /// </summary>
    public static readonly TimeSpan StaminaRefillTime = new TimeSpan(0, 30, 0);

    public const int ExpPotionSmallExperience = 400;
    public const int ExpPotionMediumExperience = 1000;
    public const int ExpPotionLargeExperience = 2000;

    /// <summary>
    /// Also the required length of AbilityChance.OptionsChance, which is checked on both serialize
    /// and deserialize. It equals the column count of
    /// HeroConstants.HeroSkillUpgradeRequireLevelMap.
    /// </summary>
    public const int MaxHeroAbilityLevel = 3;
    /// <summary>
    /// Same value as HeroConstants.MaxAbilityCount. The two are separate constants, so changing one
    /// leaves the other as it was.
    /// </summary>
    public const int MaxAbilityCount = 4;
    /// <summary>
    /// Both lists hold four entries, matching MaxAbilityCount. For example, the third entry of the
    /// unlock list is level 10.
    /// </summary>
    public static readonly List<int> HeroAbilitySlotUnlockedLevels = new List<int> { 1, 5, 10, 15 };
    public static readonly List<int> HeroAbilityUpgradeLevelIntervals = new List<int> { 3,4, 5, 7 };

    /// <summary>
    /// Element shard drops exist for the five elements other than Void, listed in the same order as
    /// GemElement.
    /// </summary>
    public enum LootDropType
    {
      FixedHeroCard,
      RandomOwnedHeroCard,
      RandomHeroCard,
      Gold,
      RandomAreaHeroCard,
      Diamond,
      ElementShardGold,
      ElementShardWood,
      ElementShardWater,
      ElementShardFire,
      ElementShardEarth,
      Mythril,
      RandomNewHeroCard,
    }


    /// <summary>
    /// Any fallen hero gives 1 star, whatever the second flag says. Otherwise the result is 3 stars
    /// when every hero kept over half health and 2 when not, e.g. (true, false) gives 2.
    /// </summary>
    public static byte GetCampaignLevelStarCount(bool allHeroAlive, bool allHero50PlusPercentHpLeft)
    {
      if(!allHeroAlive)
        return 1;
      if (allHero50PlusPercentHpLeft)
        return 3;
      else
        return 2;
    }

    /// <summary>
    /// For each tier, maps a hero level to a point count. The totals are 1 for Common, 2 for Rare,
    /// 3 for SuperRare and 6 for Legendary (1+1+1+1+2). A level with no entry is absent from the
    /// inner map, and the indexer throws KeyNotFoundException for it.
    /// </summary>
    public static Dictionary<HeroTier, Dictionary<int, byte>> HeroUpgradeAbilityPointMap = new Dictionary<HeroTier, Dictionary<int, byte>>
    {
      {HeroTier.Common, new Dictionary<int, byte>
      {
        {10, 1}
      }},
      {HeroTier.Rare, new Dictionary<int, byte>
      {
        {8, 1},{15,1},
      }},
      {HeroTier.SuperRare, new Dictionary<int, byte>
      {
        {5, 1},{10,1},{15,1}
      }},
      {HeroTier.Legendary, new Dictionary<int, byte>
      {
        {3, 1},{6,1},{9,1},{12,1},{15,2}
      }}
    };



    public static readonly TimeSpan FreeGiftInterval = new TimeSpan(3, 0, 0);

  }

  /// <summary>
  /// The five elements form one cycle: Gold beats Wood, Wood beats Earth, Earth beats Water, Water
  /// beats Fire, and Fire beats Gold. IsInferior mirrors IsSuperior, so a.IsInferior(b) equals
  /// b.IsSuperior(a) for any two of the five.
  /// </summary>
  public static class GemElementExtensionMethods
  {
    /// <summary>
    /// Void, or any value outside the five, throws ArgumentOutOfRangeException as the tested
    /// element. As otherElement, Void simply yields false.
    /// </summary>
    public static bool IsSuperior(this GlobalCommon.GemElement element, GlobalCommon.GemElement otherElement)
    {
      switch (element)
      {
        case GlobalCommon.GemElement.Gold:
          return otherElement == GlobalCommon.GemElement.Wood;
        case GlobalCommon.GemElement.Wood:
          return otherElement == GlobalCommon.GemElement.Earth;
        case GlobalCommon.GemElement.Water:
          return otherElement == GlobalCommon.GemElement.Fire;
        case GlobalCommon.GemElement.Fire:
          return otherElement == GlobalCommon.GemElement.Gold;
        case GlobalCommon.GemElement.Earth:
          return otherElement == GlobalCommon.GemElement.Water;
        default:
          throw new ArgumentOutOfRangeException("element");
      }
    }

    public static bool IsInferior(this GlobalCommon.GemElement element, GlobalCommon.GemElement otherElement)
    {
      switch (element)
      {
        case GlobalCommon.GemElement.Gold:
          return otherElement == GlobalCommon.GemElement.Fire;
        case GlobalCommon.GemElement.Wood:
          return otherElement == GlobalCommon.GemElement.Gold;
        case GlobalCommon.GemElement.Water:
          return otherElement == GlobalCommon.GemElement.Earth;
        case GlobalCommon.GemElement.Fire:
          return otherElement == GlobalCommon.GemElement.Water;
        case GlobalCommon.GemElement.Earth:
          return otherElement == GlobalCommon.GemElement.Wood;
        default:
          throw new ArgumentOutOfRangeException("element");
      }
    }

    /// <summary>
    /// Returns the element two steps ahead in the superiority cycle: Gold beats Wood and Wood beats
    /// Earth, so Gold maps to Earth. The result is never the input and never Void.
    /// </summary>
    public static GlobalCommon.GemElement GetSecondaryElement(this GlobalCommon.GemElement majorElement)
    {
      switch (majorElement)
      {
        case GlobalCommon.GemElement.Gold:
          return GlobalCommon.GemElement.Earth;
        case GlobalCommon.GemElement.Wood:
          return GlobalCommon.GemElement.Water;
        case GlobalCommon.GemElement.Water:
          return GlobalCommon.GemElement.Gold;
        case GlobalCommon.GemElement.Fire:
          return GlobalCommon.GemElement.Wood;
        case GlobalCommon.GemElement.Earth:
          return GlobalCommon.GemElement.Fire;
        default:
          throw new ArgumentOutOfRangeException("majorElement");
      }
    }
  }
}
