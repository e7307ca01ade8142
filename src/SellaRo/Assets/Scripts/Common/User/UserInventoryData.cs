/*
 * Holds a player's countable resources: Gold and Diamond as Int32, and potions, mythril and five
 * element shards as Int16. Serialize and Deserialize move them in one fixed field order with no
 * header. GetElementShardCount and SetElementShardCount map a GemElement value to its shard field,
 * which lets callers address shards by element instead of by field name.
 */
using System;
using System.IO;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common.User
{
	/// <summary>
	/// Persistent contents under the User's inventory.
	/// </summary>
	public class UserInventoryData : IBinarySerializable
	{
        public int Gold;
        public int Diamond;
        /// <summary>
		/// Exp potion used to enhance Hero level.
		/// </summary>
		public short ExpPotionSmall;
        public short ExpPotionMedium;
        public short ExpPotionLarge;

		/// <summary>
		/// Mythril used to enhance Hero ability.
		/// </summary>
        public short Mythril;

		/// <summary>
		/// Element gems used to awake UserHeroData instances.
		/// </summary>
        public short ElementShardGold;
		public short ElementShardWood;
		public short ElementShardWater;
		public short ElementShardFire;
		public short ElementShardEarth;

        public UserInventoryData()
        {
        }

		#region IBinarySerializable implementation

		/// <summary>
		/// The record is two Int32 values followed by nine Int16 values, and Deserialize must read
		/// them in this same order.
		/// </summary>
		public void Serialize(BinaryWriter writer)
		{
			writer.Write( Gold);
			writer.Write( Diamond);
			writer.Write( ExpPotionSmall);
			writer.Write( ExpPotionMedium);
			writer.Write( ExpPotionLarge);
			writer.Write( Mythril);
			writer.Write( ElementShardGold);
			writer.Write( ElementShardWood);
			writer.Write( ElementShardWater);
			writer.Write( ElementShardFire);
			writer.Write( ElementShardEarth);
		}

		public void Deserialize(BinaryReader reader)
		{
			Gold = reader.ReadInt32();
			Diamond = reader.ReadInt32();
			ExpPotionSmall = reader.ReadInt16();
			ExpPotionMedium = reader.ReadInt16();
			ExpPotionLarge = reader.ReadInt16();
			Mythril = reader.ReadInt16();
			ElementShardGold = reader.ReadInt16();
			ElementShardWood = reader.ReadInt16();
			ElementShardWater = reader.ReadInt16();
			ElementShardFire = reader.ReadInt16();
			ElementShardEarth = reader.ReadInt16();
		}

        /// <summary>
        /// Throws ArgumentOutOfRangeException for any element value other than Gold, Wood, Water,
        /// Fire or Earth.
        /// </summary>
        public short GetElementShardCount(GlobalCommon.GemElement element)
        {
            switch (element)
            {
                case GlobalCommon.GemElement.Gold:
                    return ElementShardGold;
                case GlobalCommon.GemElement.Wood:
                    return ElementShardWood;
                case GlobalCommon.GemElement.Water:
                    return ElementShardWater;
                case GlobalCommon.GemElement.Fire:
                    return ElementShardFire;
                case GlobalCommon.GemElement.Earth:
                    return ElementShardEarth;
            }

            throw new ArgumentOutOfRangeException("element");
        }

        /// <summary>
        /// The value replaces the count rather than adding to it, and an element outside the five
        /// handled cases throws without changing any field.
        /// </summary>
        public void SetElementShardCount(GlobalCommon.GemElement element, short value)
        {
            switch (element)
            {
                case GlobalCommon.GemElement.Gold:
                    ElementShardGold = value;
                    break;
                case GlobalCommon.GemElement.Wood:
                    ElementShardWood = value;
                    break;
                case GlobalCommon.GemElement.Water:
                    ElementShardWater = value;
                    break;
                case GlobalCommon.GemElement.Fire:
                    ElementShardFire = value;
                    break;
                case GlobalCommon.GemElement.Earth:
                    ElementShardEarth = value;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("element");
            }
        }

        #endregion
    }
}
