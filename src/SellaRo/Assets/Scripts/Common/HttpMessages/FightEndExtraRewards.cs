/*
 * Describes one extra fight-end reward as an id, reward type, quantity and hero occupation name,
 * with its own binary encoding and a readable text form. It implements IBinarySerializable
 * directly rather than extending a request or response base, so no UserId or base fields precede
 * its four values.
 */
using System;
using System.IO;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class FightEndExtraRewards : IBinarySerializable
    {
        public int Id;
        public ClientRewardBase.RewardType Type;
        public int Quantity;
        /// <summary>
        /// Defaults to empty so Serialize can write it even for reward types that do not use it.
        /// </summary>
        public string HeroOccupationName = String.Empty;

        public FightEndExtraRewards()
        { }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Id);
            writer.Write((int)Type);
            writer.Write(Quantity);
            writer.Write(HeroOccupationName);
        }

        public void Deserialize(BinaryReader reader)
        {
            Id = reader.ReadInt32();
            Type = (ClientRewardBase.RewardType)reader.ReadInt32();
            Quantity = reader.ReadInt32();
            HeroOccupationName = reader.ReadString();
        }

        /// <summary>
        /// Builds text from Type and Quantity, so Gold with Quantity 5 gives "5 Gold"; only
        /// HeroCard appends HeroOccupationName, so Quantity 2 with name Knight gives "2 Hero Card
        /// Knight".
        /// </summary>
        public override string ToString()
        {
            switch (Type)
            {
                case ClientRewardBase.RewardType.Gold:
                    return string.Format("{0} Gold", Quantity);
                case ClientRewardBase.RewardType.Diamond:
                    return string.Format("{0} Diamond", Quantity);
                case ClientRewardBase.RewardType.Mythril:
                    return string.Format("{0} Mythril", Quantity);
                case ClientRewardBase.RewardType.ElementShardGold:
                    return string.Format("{0} Gold Element Shard", Quantity);
                case ClientRewardBase.RewardType.ElementShardWood:
                    return string.Format("{0} Wood Element Shard", Quantity);
                case ClientRewardBase.RewardType.ElementShardWater:
                    return string.Format("{0} Water Element Shard", Quantity);
                case ClientRewardBase.RewardType.ElementShardFire:
                    return string.Format("{0} Fire Element Shard", Quantity);
                case ClientRewardBase.RewardType.ElementShardEarth:
                    return string.Format("{0} Earth Element Shard", Quantity);
                case ClientRewardBase.RewardType.HeroCard:
                    return string.Format("{0} Hero Card {1}", Quantity, HeroOccupationName);
                default:
                    // Any reward type not listed above, including members added to the enum later,
                    // makes ToString throw.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
