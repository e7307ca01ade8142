/*
 * A diamond reward: Reward adds Quantity to the user's inventory diamonds, and that one Quantity,
 * written as an Int32 after the type tag, is all of its serialized data.
 */
using System.IO;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    public class ClientRewardDiamond : ClientRewardBase, IAtomReward
    {
        public int Quantity;

        public int TheQuantity
        {
            get { return Quantity; }
        }

        /// <summary>
        /// Adds Quantity to the user's diamonds.
        /// </summary>
        public override void Reward(UserData userData)
        {
            userData.InventoryData.Diamond += Quantity;
        }

        public override RewardType GetRewardType()
        {
            return RewardType.Diamond;
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(Quantity);
        }

        public override void Deserialize(BinaryReader reader)
        {
            // Reads back the single Int32 that Serialize wrote, so both must keep the same layout.
            Quantity = reader.ReadInt32();
        }

        public override string ToString()
        {
            return string.Format("{0} diamonds", Quantity);
        }
    }
}
