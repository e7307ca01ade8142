using System.IO;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace SellaRo.Assets.Scripts.Common
{
    /// <summary>
    /// A reward granted to the user but not yet claimed, e.g. for a leaderboard rank. The user
    /// claims it by Id and then gets the actual reward.
    /// </summary>
    public class UserPendingRewardData : IBinarySerializable
    {
        public int Id;
        public ClientRewardBase.RewardType RewardType;
        /// <summary>
        /// Detail of the reward type; for a hero card, the hero's occupation name.
        /// </summary>
        public string RewardTypeExtra = string.Empty;
        public int Quantity;
        public ClientRewardBase.RewardSource RewardSource;
        /// <summary>
        /// Detail of the source, shown in the reward description (e.g. the rank reached); rewards
        /// with the same source and extra are claimed together.
        /// </summary>
        public string RewardSourceExtra = string.Empty;
        /// <summary>
        /// Text shown for a CustomBonus reward.
        /// </summary>
        public string Description = string.Empty;

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Id);
            writer.Write((int)RewardType);
            writer.Write(RewardTypeExtra);
            writer.Write(Quantity);
            writer.Write((int)RewardSource);
            writer.Write(RewardSourceExtra);
            writer.Write(Description);
        }

        public void Deserialize(BinaryReader reader)
        {
            Id = reader.ReadInt32();
            RewardType = (ClientRewardBase.RewardType)reader.ReadInt32();
            RewardTypeExtra = reader.ReadString();
            Quantity = reader.ReadInt32();
            RewardSource = (ClientRewardBase.RewardSource)reader.ReadInt32();
            RewardSourceExtra = reader.ReadString();
            Description = reader.ReadString();
        }
    }
}
