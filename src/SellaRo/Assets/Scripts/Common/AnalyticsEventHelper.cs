/*
 * Sends the game's analytics as Unity Analytics custom events. Each public method builds a fresh
 * dictionary of named values and passes it to Send, which calls Analytics.CustomEvent and only
 * logs a warning when the result is not Ok, so a dropped event never throws into the game. The
 * level fail, complete and quit events share LevelData's race, level order and farthest-level
 * values, and the ad offer and start events add reward type and quantity to them through AdData.
 * Enum values always travel as their names through ToString, never as numbers.
 */
using System;
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using UnityEngine.Analytics;

namespace SellaRo.Assets.Scripts.Common
{
    /// <summary>
    /// The analytics events the game sends, each a named custom event with its values. The level
    /// and ad events use the standard event names.
    /// </summary>
    public static class AnalyticsEventHelper
    {
        public static void UserLoginSuccess(int userId)
        {
            // The id goes out as an int value, not as text.
            Send("user_login_success", new Dictionary<string, object>
            {
                { "user_id", userId }
            });
        }

        /// <summary>
        /// Unlike the other level events, this one builds its own dictionary and carries first_time
        /// and formation instead of farthest_level.
        /// </summary>
        public static void LevelStart(GlobalCommon.CampaignRace race, int levelOrder, bool firstTime,
            BattleFormationBuff.BattleFormationType formationType)
        {
            Send("level_start", new Dictionary<string, object>
            {
                { "race", race.ToString() },
                { "level_order", levelOrder },
                { "first_time", firstTime },
                { "formation", formationType.ToString() }
            });
        }

        public static void LevelComplete(GlobalCommon.CampaignRace race, int levelOrder, bool farthestLevel, int stars)
        {
            // LevelData returns a new dictionary on every call, so adding stars here changes only
            // this event.
            Dictionary<string, object> eventData = LevelData(race, levelOrder, farthestLevel);
            // A completed level has four keys: race, level_order, farthest_level and stars.
            eventData.Add("stars", stars);
            Send("level_complete", eventData);
        }

        public static void LevelFail(GlobalCommon.CampaignRace race, int levelOrder, bool farthestLevel)
        {
            Send("level_fail", LevelData(race, levelOrder, farthestLevel));
        }

        public static void LevelQuit(GlobalCommon.CampaignRace race, int levelOrder, bool farthestLevel)
        {
            Send("level_quit", LevelData(race, levelOrder, farthestLevel));
        }

        public static void AdOffer(GlobalCommon.CampaignRace race, int levelOrder, bool farthestLevel,
            ClientRewardBase.RewardType rewardType, int quantity)
        {
            Send("ad_offer", AdData(race, levelOrder, farthestLevel, rewardType, quantity));
        }

        public static void AdStart(GlobalCommon.CampaignRace race, int levelOrder, bool farthestLevel,
            ClientRewardBase.RewardType rewardType, int quantity)
        {
            Send("ad_start", AdData(race, levelOrder, farthestLevel, rewardType, quantity));
        }

        public static void AdComplete()
        {
            // The ad complete and skip events carry no values, not even the level they belong to.
            Send("ad_complete", new Dictionary<string, object>());
        }

        public static void AdSkip()
        {
            Send("ad_skip", new Dictionary<string, object>());
        }

        public static void HeroLevelUp(string occupationName, int toLevel, GlobalCommon.CampaignRace race, int totalLevelOrder)
        {
            // Hero events carry total_level_order, while the level events carry level_order.
            Send("hero_level_up", new Dictionary<string, object>
            {
                { "occupation", occupationName },
                { "to_level", toLevel },
                { "race", race.ToString() },
                { "total_level_order", totalLevelOrder }
            });
        }

        public static void HeroTierUp(string occupationName, HeroTier toTier, GlobalCommon.CampaignRace race, int totalLevelOrder)
        {
            // The tier is sent by its enum name, e.g. its ToString text, like the race.
            Send("hero_tier_up", new Dictionary<string, object>
            {
                { "occupation", occupationName },
                { "to_tier", toTier.ToString() },
                { "race", race.ToString() },
                { "total_level_order", totalLevelOrder }
            });
        }

        public static void HeroSkillLevelUp(string occupationName, int abilityIndex, int toAbilityLevel,
            GlobalCommon.CampaignRace race, int totalLevelOrder)
        {
            Send("hero_skill_level_up", new Dictionary<string, object>
            {
                { "occupation", occupationName },
                { "ability_index", abilityIndex },
                { "to_ability_level", toAbilityLevel },
                { "race", race.ToString() },
                { "total_level_order", totalLevelOrder }
            });
        }

        public static void DiamondSpent(PurchaseCommon.ExchangeProductType productType)
        {
            // Only the product name and its listed price are sent, not which user bought it.
            Send("diamond_spent", new Dictionary<string, object>
            {
                { "product", productType.ToString() },
                { "diamonds", PurchaseCommon.ExchangeProductPriceMap[productType] }
            });
        }

        public static void ProductPurchased(PurchaseCommon.ExchangeProductType productType)
        {
            Send("product_purchased", new Dictionary<string, object>
            {
                { "product", productType.ToString() }
            });
        }

        /// <summary>
        /// The formation of the equipped hero set: set 0 is F2B2, 1 is F1B3, 2 is F3B1.
        /// </summary>
        public static BattleFormationBuff.BattleFormationType GetFormationType(int equippedSetIndex)
        {
            // The equipped set index picks the formation; e.g. index 1 gives
            // F1B3RangeAttackerFormation.
            switch (equippedSetIndex)
            {
                case 0:
                    return BattleFormationBuff.BattleFormationType.F2B2AllRoundFormation;
                case 1:
                    return BattleFormationBuff.BattleFormationType.F1B3RangeAttackerFormation;
                case 2:
                    return BattleFormationBuff.BattleFormationType.F3B1HasteFormation;
                default:
                    // Any other index, negative or 3 and up, falls back to NoFormation instead of
                    // throwing.
                    return BattleFormationBuff.BattleFormationType.NoFormation;
            }
        }

        private static Dictionary<string, object> LevelData(GlobalCommon.CampaignRace race, int levelOrder, bool farthestLevel)
        {
            // A new dictionary each time, so callers can add their own keys without touching other
            // events.
            return new Dictionary<string, object>
            {
                { "race", race.ToString() },
                { "level_order", levelOrder },
                { "farthest_level", farthestLevel }
            };
        }

        private static Dictionary<string, object> AdData(GlobalCommon.CampaignRace race, int levelOrder, bool farthestLevel,
            ClientRewardBase.RewardType rewardType, int quantity)
        {
            // The ad events start from the three level values; e.g. an offer of 50 gold sends
            // race, level_order, farthest_level, reward_type Gold and quantity 50.
            Dictionary<string, object> eventData = LevelData(race, levelOrder, farthestLevel);
            eventData.Add("reward_type", rewardType.ToString());
            eventData.Add("quantity", quantity);
            return eventData;
        }

        private static void Send(string eventName, Dictionary<string, object> eventData)
        {
            // CustomEvent reports failure through its AnalyticsResult rather than an exception.
            AnalyticsResult result = Analytics.CustomEvent(eventName, eventData);
            if (result != AnalyticsResult.Ok)
            {
                // The warning names the event and the result, and the event is not retried.
                UnityEngine.Debug.LogWarning(string.Format("Analytics event {0} not sent: {1}", eventName, result));
            }
        }
    }
}
