/*
 * A mythril reward: Reward adds Quantity to the user's inventory, and Serialize and Deserialize
 * move that one value as a 32-bit int, so the two must keep the same width and order.
 */
using System.IO;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    public class ClientRewardMythril : ClientRewardBase, IAtomReward
    {
        public int Quantity;

        /// <summary>
        /// Exposes Quantity for IAtomReward by reading the field, so the two always agree.
        /// </summary>
        public int TheQuantity
        {
            get { return Quantity; }
        }

        /// <summary>
        /// Adds Quantity to the user's mythril, which is stored as a short.
        /// </summary>
        public override void Reward(UserData userData)
        {
            userData.InventoryData.Mythril += (short)Quantity;
        }

        public override RewardType GetRewardType()
        {
            return RewardType.Mythril;
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(Quantity);
        }

        public override void Deserialize(BinaryReader reader)
        {
            Quantity = reader.ReadInt32();
        }

        public override string ToString()
        {
            return string.Format("{0} mythril", Quantity);
        }
    }
}
