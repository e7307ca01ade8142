using System;
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    /// <summary>
    /// Something the player receives (currency, shards, hero cards, stamina or a pack of them).
    /// Rewards travel with a type tag, the class name, ahead of their own data, so the reader can
    /// build the same subclass again.
    /// </summary>
    public abstract class ClientRewardBase : IBinarySerializable
    {
        /// <summary>
        /// Sent as an Int32, so new members go at the end.
        /// </summary>
        public enum RewardType
        {
            Gold,
            Diamond,
            Mythril,
            ElementShardGold,
            ElementShardWood,
            ElementShardWater,
            ElementShardFire,
            ElementShardEarth,
            HeroCard,
            Stamina,
            ComboRewards,
        }

        /// <summary>
        /// Why a pending reward was granted. The six leaderboard sources follow the order of
        /// GlobalCommon.LeaderboardType. Sent as an Int32, so new members go at the end.
        /// </summary>
        public enum RewardSource
        {
            LeaderboardDailyWinFight,
            LeaderboardDailyCardsGot,
            LeaderboardDailyTotalComboCount,
            LeaderboardWeeklyWinFight,
            LeaderboardWeeklyCardsGot,
            LeaderboardWeeklyTotalComboCount,
            CustomBonus,
            FeedbackBonus,
        }

        /// <summary>
        /// Applies the reward to the user's data.
        /// </summary>
        public abstract void Reward(UserData userData);

        public abstract RewardType GetRewardType();

        public abstract void Serialize(BinaryWriter writer);

        public abstract void Deserialize(BinaryReader reader);

        /// <summary>
        /// The single rewards this one is made of, for display; a single reward is its own atom.
        /// </summary>
        public virtual IEnumerable<ClientRewardBase> GetAtomRewards()
        {
            yield return this;
        }

        /// <summary>
        /// Rare rewards get the longer reveal animation.
        /// </summary>
        public virtual bool IsRareReward()
        {
            return false;
        }

        /// <summary>
        /// Whether both rewards would show in the same reward slot, e.g. two gold rewards.
        /// </summary>
        public virtual bool IsSameType(ClientRewardBase other)
        {
            return other != null && other.GetRewardType() == GetRewardType();
        }

        /// <summary>
        /// Writes the type tag, then the reward's own data; a null reward is written as an empty
        /// tag alone.
        /// </summary>
        public static void SerializeReward(BinaryWriter writer, ClientRewardBase reward)
        {
            if (reward == null)
            {
                writer.Write(string.Empty);
                return;
            }

            writer.Write(reward.GetType().Name);
            reward.Serialize(writer);
        }

        /// <summary>
        /// Reads what SerializeReward wrote; an empty tag gives null.
        /// </summary>
        public static ClientRewardBase DeserializeReward(BinaryReader reader)
        {
            string typeTag = reader.ReadString();
            if (string.IsNullOrEmpty(typeTag))
            {
                return null;
            }

            ClientRewardBase reward = CreateReward(typeTag);
            reward.Deserialize(reader);
            return reward;
        }

        /// <summary>
        /// Writes the count, then each reward with its type tag.
        /// </summary>
        public static void SerializeRewards(BinaryWriter writer, List<ClientRewardBase> rewards)
        {
            writer.Write(rewards.Count);
            foreach (ClientRewardBase reward in rewards)
            {
                SerializeReward(writer, reward);
            }
        }

        public static List<ClientRewardBase> DeserializeRewards(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            List<ClientRewardBase> rewards = new List<ClientRewardBase>(count);
            for (int i = 0; i < count; i++)
            {
                rewards.Add(DeserializeReward(reader));
            }
            return rewards;
        }

        /// <summary>
        /// Builds an empty reward of the class the tag names; an unknown tag throws.
        /// </summary>
        public static ClientRewardBase CreateReward(string typeTag)
        {
            switch (typeTag)
            {
                case "ClientRewardGold":
                    return new ClientRewardGold();
                case "ClientRewardDiamond":
                    return new ClientRewardDiamond();
                case "ClientRewardMythril":
                    return new ClientRewardMythril();
                case "ClientRewardElementShard":
                    return new ClientRewardElementShard();
                case "ClientRewardHeroCard":
                    return new ClientRewardHeroCard();
                case "ClientRewardStamina":
                    return new ClientRewardStamina();
                case "PurchasedItemGoldPack":
                    return new PurchasedItemGoldPack();
                case "PurchasedItemDiamondPack":
                    return new PurchasedItemDiamondPack();
                case "PurchasedItemElementShardPack":
                    return new PurchasedItemElementShardPack();
                case "PurchasedItemStamina":
                    return new PurchasedItemStamina();
                case "PurchasedItemHeroCardPack":
                    return new PurchasedItemHeroCardPack();
                default:
                    throw new InvalidDataException(string.Format("Unknown reward type {0}!", typeTag));
            }
        }
    }
}
