/*
 * An element-shard reward of Quantity shards of one GemElement. Serialize writes the element as an
 * Int32 and then Quantity, and Deserialize reads them back in that same order. Its reward type is
 * chosen from the element, so shards of different elements land in different reward slots.
 */
using System;
using System.IO;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    public class ClientRewardElementShard : ClientRewardBase, IAtomReward
    {
        public GlobalCommon.GemElement Element;
        public int Quantity;

        public int TheQuantity
        {
            get { return Quantity; }
        }

        /// <summary>
        /// Adds Quantity to the user's shards of Element.
        /// </summary>
        public override void Reward(UserData userData)
        {
            short current = userData.InventoryData.GetElementShardCount(Element);
            // The sum is worked out as an int and then cast to short with no check, so e.g. 32000
            // held plus 1000 rewarded gives 33000, which is stored as -32536.
            userData.InventoryData.SetElementShardCount(Element, (short)(current + Quantity));
        }

        /// <summary>
        /// Each element has its own reward type, e.g. Fire gives ElementShardFire; Void throws.
        /// </summary>
        public override RewardType GetRewardType()
        {
            switch (Element)
            {
                case GlobalCommon.GemElement.Gold:
                    return RewardType.ElementShardGold;
                case GlobalCommon.GemElement.Wood:
                    return RewardType.ElementShardWood;
                case GlobalCommon.GemElement.Water:
                    return RewardType.ElementShardWater;
                case GlobalCommon.GemElement.Fire:
                    return RewardType.ElementShardFire;
                case GlobalCommon.GemElement.Earth:
                    return RewardType.ElementShardEarth;
                // An element number read by Deserialize that matches no listed case also ends here
                // and throws.
                default:
                    throw new ArgumentOutOfRangeException("Element");
            }
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write((int)Element);
            writer.Write(Quantity);
        }

        public override void Deserialize(BinaryReader reader)
        {
            // The cast does not check the number, so an unknown element is only caught when
            // GetRewardType runs.
            Element = (GlobalCommon.GemElement)reader.ReadInt32();
            Quantity = reader.ReadInt32();
        }

        public override string ToString()
        {
            return string.Format("{0} {1} element shards", Quantity, Element);
        }
    }
}
