/*
 * Builds a richly filled UserData, round-trips it through its own Serialize and Deserialize over
 * in-memory binary streams, and checks that every field and every byte comes back. Write and Read
 * wrap those streams. Read also checks that deserializing consumed exactly the bytes that were
 * written. MakeUser is shared by the reward test and the round-trip test, so both see the same
 * starting data. The last test round-trips a mixed list of reward subclasses, including a null
 * entry, through the static SerializeRewards and DeserializeRewards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The login and the save both carry the whole UserData through its own Serialize and
    /// Deserialize; what is written must come back the same.
    /// </summary>
    public class UserDataSerializationTests
    {
        /// <summary>
        /// Sets every hero field that the round-trip compares. AbilityUpgradePoints is fixed at 1,
        /// so each hero carries the same non-zero value; ability levels are appended in the order
        /// given.
        /// </summary>
        private static UserHeroData MakeHero(long heroId, string occupationName, int level, HeroTier tier, int experience, params int[] abilityLevels)
        {
            UserHeroData hero = new UserHeroData();
            hero.HeroId = heroId;
            hero.OccupationName = occupationName;
            hero.HeroLevel = level;
            hero.Tier = tier;
            hero.Experience = experience;
            hero.AbilityUpgradePoints = 1;
            hero.AbilityLevels.AddRange(abilityLevels);
            return hero;
        }

        private static byte[] Write(IBinarySerializable data)
        {
            // The writer is flushed before ToArray, so everything it buffered is in the stream
            // when the bytes are copied out.
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                data.Serialize(writer);
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The new() constraint lets Read start from an empty instance and fill it.
        /// </summary>
        private static T Read<T>(byte[] bytes) where T : IBinarySerializable, new()
        {
            T data = new T();
            using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes)))
            {
                data.Deserialize(reader);
                // Fails if Deserialize stops before the end of the written bytes. Reading past the
                // end would instead throw from BinaryReader.
                Assert.Equal(bytes.Length, reader.BaseStream.Position);
            }
            return data;
        }

        /// <summary>
        /// Rewards are applied before equipping, and equipping before the remaining fields are set,
        /// so later steps see the heroes the rewards added.
        /// </summary>
        private static UserData MakeUser()
        {
            UserData user = new UserData();
            user.Type = GlobalCommon.UserType.TestUser;
            user.UserId = 42;
            user.PlayerNickname = "Tester";
            user.DevicePushNotificationToken = "token";
            user.PlatformSpecificUserId = "platform-7";
            user.FacebookInvitedFriends = true;
            user.InventoryData.Gold = GlobalCommon.UserStartupGold;
            user.InventoryData.Diamond = 3;
            user.InventoryData.ExpPotionMedium = 2;
            user.InventoryData.Mythril = GlobalCommon.UserStartupMythril;

            // Knight: id 1001, level 5, Common, 1200 experience, ability levels 2 and 1.
            UserHeroData knight = MakeHero(1001, "Knight", 5, HeroTier.Common, 1200, 2, 1);
            UserHeroData archer = MakeHero(1002, "Archer", 3, HeroTier.Rare, 300, 1);
            user.AddHero(knight);
            user.AddHero(archer);

            // Rewards change the user's data through the game's own reward classes.
            List<ClientRewardBase> rewards = new List<ClientRewardBase>
            {
                new ClientRewardGold { Quantity = 500 },
                new ClientRewardDiamond { Quantity = 10 },
                new ClientRewardElementShard { Element = GlobalCommon.GemElement.Fire, Quantity = 4 },
                new ClientRewardHeroCard { HeroData = MakeHero(1003, "Mage", 1, HeroTier.Original, 0), Quantity = 1, IsNew = true },
                new ClientRewardHeroCard { HeroData = MakeHero(0, "Knight", 1, HeroTier.Common, 0), Quantity = 30, IsNew = false },
                new ClientRewardStamina { Stamina = 2 },
            };
            // Rewards apply in list order. The second Knight card, with IsNew false and Quantity
            // 30, adds no hero; RewardsChangeTheUserData shows it raising the existing Knight from
            // 1200 to 1230 experience.
            foreach (ClientRewardBase reward in rewards)
            {
                reward.Reward(user);
            }

            user.EquippedSetIndex = 1;
            // Arguments are the hero, the set index, front row or not, and the slot. Set index 1
            // is the set read back as Set2FrontRowHeroes.
            user.EquipHero(knight, 1, true, 0);
            // The Mage arrived only through its reward card, so it is looked up from the
            // inventory.
            user.EquipHero(user.GetInventoryHeroCard("Mage"), 1, true, 2);
            user.EquipHero(archer, 1, false, 1);
            // The Archer is also placed in set 0, back row, slot 0, so one hero sits in two sets.
            user.EquipHero(archer, 0, false, 0);

            user.Campaign.Race = GlobalCommon.CampaignRace.Area2;
            user.Campaign.LevelOrder = 2;
            // Each race maps a level order to its star count; Area1 level 2 has 2 stars.
            user.Campaign.StarCountMap.Add(GlobalCommon.CampaignRace.Area1, new Dictionary<int, int> { { 1, 3 }, { 2, 2 }, { 3, 1 } });
            user.Campaign.StarCountMap.Add(GlobalCommon.CampaignRace.Area2, new Dictionary<int, int> { { 1, 3 } });
            user.DailyCampaign.Race = GlobalCommon.CampaignRace.DailyFriday;
            user.DailyCampaign.LevelOrder = 1;
            // Five hours, four minutes and three seconds.
            user.DailyCampaign.CountDown = new TimeSpan(5, 4, 3);

            user.RatedUs = true;
            user.PortraitId = 6;
            user.ConsequtiveLoginDayCount = 4;
            user.StaminaRefillCountDown = TimeSpan.FromMinutes(12);
            user.FreeGiftCountDown = TimeSpan.FromHours(2);

            // The first pending reward sets RewardSourceExtra, and the second sets RewardTypeExtra
            // and Description, so both set and unset optional strings go through the format.
            user.UserPendingRewards.Add(new UserPendingRewardData
            {
                Id = 7,
                RewardType = ClientRewardBase.RewardType.Gold,
                Quantity = 5000,
                RewardSource = ClientRewardBase.RewardSource.LeaderboardDailyWinFight,
                RewardSourceExtra = "1",
            });
            user.UserPendingRewards.Add(new UserPendingRewardData
            {
                Id = 8,
                RewardType = ClientRewardBase.RewardType.HeroCard,
                RewardTypeExtra = "Archer",
                Quantity = 1,
                RewardSource = ClientRewardBase.RewardSource.CustomBonus,
                Description = "Welcome back",
            });
            return user;
        }

        /// <summary>
        /// Diamond is 3 set directly plus 10 from the reward, which gives 13. Three heroes means
        /// Knight, Archer and the new Mage.
        /// </summary>
        [Fact]
        public void RewardsChangeTheUserData()
        {
            UserData user = MakeUser();

            Assert.Equal(GlobalCommon.UserStartupGold + 500, user.InventoryData.Gold);
            Assert.Equal(13, user.InventoryData.Diamond);
            Assert.Equal(4, user.InventoryData.GetElementShardCount(GlobalCommon.GemElement.Fire));
            Assert.Equal(2, user.CurrentStamina);
            Assert.Equal(3, user.InventoryHeroes.Count);
            Assert.Equal(1230, user.GetInventoryHeroCard("Knight").Experience);
            // The Knight is equipped after the rewards, so its set entry reports the same 1230.
            Assert.Equal(1230, user.Set2FrontRowHeroes[0].Experience);
        }

        [Fact]
        public void UserDataComesBackTheSame()
        {
            UserData original = MakeUser();

            byte[] bytes = Write(original);
            UserData copy = Read<UserData>(bytes);

            // Re-serializing the copy must give identical bytes, which also covers fields that are
            // not checked one by one below.
            Assert.Equal(bytes, Write(copy));

            Assert.Equal(original.Type, copy.Type);
            Assert.Equal(original.UserId, copy.UserId);
            Assert.Equal(original.PlayerNickname, copy.PlayerNickname);
            Assert.Equal(original.PlatformSpecificUserId, copy.PlatformSpecificUserId);
            Assert.True(copy.FacebookInvitedFriends);
            Assert.Equal(original.InventoryData.Gold, copy.InventoryData.Gold);
            Assert.Equal(original.InventoryData.Diamond, copy.InventoryData.Diamond);
            Assert.Equal(original.InventoryData.Mythril, copy.InventoryData.Mythril);
            Assert.Equal(original.InventoryData.ExpPotionMedium, copy.InventoryData.ExpPotionMedium);
            Assert.Equal(4, copy.InventoryData.GetElementShardCount(GlobalCommon.GemElement.Fire));

            Assert.Equal(3, copy.InventoryHeroes.Count);
            // Heroes are compared by index, so deserializing must keep the inventory order.
            for (int i = 0; i < original.InventoryHeroes.Count; i++)
            {
                UserHeroData expected = original.InventoryHeroes[i];
                UserHeroData actual = copy.InventoryHeroes[i];
                Assert.Equal(expected.HeroId, actual.HeroId);
                Assert.Equal(expected.OccupationName, actual.OccupationName);
                Assert.Equal(expected.HeroLevel, actual.HeroLevel);
                Assert.Equal(expected.Tier, actual.Tier);
                Assert.Equal(expected.Experience, actual.Experience);
                Assert.Equal(expected.AbilityUpgradePoints, actual.AbilityUpgradePoints);
                Assert.Equal(expected.AbilityLevels, actual.AbilityLevels);
            }

            Assert.Equal(1, copy.EquippedSetIndex);
            Dictionary<int, UserHeroData> front;
            Dictionary<int, UserHeroData> back;
            copy.GetHeroesMapBySetIndex(copy.EquippedSetIndex, out front, out back);
            // Front keys are 0 and 2 in that order, with slot 1 left empty by MakeUser.
            Assert.Equal(new[] { 0, 2 }, new List<int>(front.Keys).ToArray());
            Assert.Equal(1001, front[0].HeroId);
            Assert.Equal("Mage", front[2].OccupationName);
            Assert.Equal(1002, back[1].HeroId);
            // The Archer's place in set 0 survives alongside its place in set 1.
            Assert.Equal(1002, copy.GetHeroData(0, false, 0).HeroId);
            // No hero was equipped into the third set, so it must come back empty, not null or
            // filled.
            Assert.Empty(copy.Set3FrontRowHeroes);

            Assert.Equal(GlobalCommon.CampaignRace.Area2, copy.Campaign.Race);
            Assert.Equal(2, copy.Campaign.LevelOrder);
            Assert.Equal(2, copy.Campaign.StarCountMap[GlobalCommon.CampaignRace.Area1][2]);
            Assert.Equal(GlobalCommon.CampaignRace.DailyFriday, copy.DailyCampaign.Race);
            Assert.Equal(new TimeSpan(5, 4, 3), copy.DailyCampaign.CountDown);

            Assert.True(copy.RatedUs);
            Assert.Equal(6, copy.PortraitId);
            Assert.Equal(4, copy.ConsequtiveLoginDayCount);
            // Stamina is compared with the original rather than a literal, since the reward test
            // already pins it at 2.
            Assert.Equal(original.CurrentStamina, copy.CurrentStamina);
            Assert.Equal(TimeSpan.FromMinutes(12), copy.StaminaRefillCountDown);
            Assert.Equal(TimeSpan.FromHours(2), copy.FreeGiftCountDown);

            Assert.Equal(2, copy.UserPendingRewards.Count);
            UserPendingRewardData leaderboardReward = copy.UserPendingRewards[0];
            Assert.Equal(7, leaderboardReward.Id);
            Assert.Equal(ClientRewardBase.RewardType.Gold, leaderboardReward.RewardType);
            Assert.Equal(5000, leaderboardReward.Quantity);
            Assert.Equal(ClientRewardBase.RewardSource.LeaderboardDailyWinFight, leaderboardReward.RewardSource);
            Assert.Equal("1", leaderboardReward.RewardSourceExtra);
            // The second pending reward is checked on the strings only it sets.
            UserPendingRewardData customReward = copy.UserPendingRewards[1];
            Assert.Equal("Archer", customReward.RewardTypeExtra);
            Assert.Equal(ClientRewardBase.RewardSource.CustomBonus, customReward.RewardSource);
            Assert.Equal("Welcome back", customReward.Description);
        }

        /// <summary>
        /// Covers the polymorphic list format: each entry must come back as its concrete class.
        /// </summary>
        [Fact]
        public void RewardListComesBackAsTheSameClasses()
        {
            // A hero card, a gold pack and a plain currency reward mix different subclasses, and
            // the null entry tests that gaps are encoded too.
            List<ClientRewardBase> rewards = new List<ClientRewardBase>
            {
                new ClientRewardMythril { Quantity = 3 },
                new ClientRewardHeroCard { HeroData = MakeHero(5, "Thief", 2, HeroTier.Common, 10, 1), Quantity = 2, IsNew = true },
                new PurchasedItemGoldPack { Quantity = 2000, DiamondCost = 10 },
                null,
            };

            byte[] bytes;
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                ClientRewardBase.SerializeRewards(writer, rewards);
                writer.Flush();
                bytes = stream.ToArray();
            }

            List<ClientRewardBase> copy;
            using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes)))
            {
                copy = ClientRewardBase.DeserializeRewards(reader);
            }

            Assert.Equal(4, copy.Count);
            Assert.Equal(3, Assert.IsType<ClientRewardMythril>(copy[0]).Quantity);
            ClientRewardHeroCard card = Assert.IsType<ClientRewardHeroCard>(copy[1]);
            Assert.Equal("Thief", card.HeroData.OccupationName);
            Assert.Equal(new List<int> { 1 }, card.HeroData.AbilityLevels);
            // Quantity is set on write, but the card exposes it as TheQuantity on read.
            Assert.Equal(2, card.TheQuantity);
            Assert.True(card.IsNew);
            PurchasedItemGoldPack pack = Assert.IsType<PurchasedItemGoldPack>(copy[2]);
            // The 2000 set through Quantity reads back as GoldQuantity.
            Assert.Equal(2000, pack.GoldQuantity);
            Assert.Equal(10, pack.DiamondCost);
            // The null entry keeps its place, so the count stays 4.
            Assert.Null(copy[3]);
        }
    }
}
