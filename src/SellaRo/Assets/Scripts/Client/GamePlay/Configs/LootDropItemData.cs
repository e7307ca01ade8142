/*
 * Binary-serializable record of one loot drop entry: a chance, a loot type with a string argument,
 * and a drop count range. The fields are written and read in declaration order with fixed widths.
 */
using System.IO;
using Common.Assets.Scripts.Common;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Configs
{
    public class LootDropItemData : IBinarySerializable
    {
        public short ProbabilityPercentage;
        public LootDropType LootType;
        public string LootTypeStringArg;
        public int MinDropCount;
        public int MaxDropCount;

        public LootDropItemData()
        {
        }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(ProbabilityPercentage);
            // The enum is stored as one byte, so only values 0 to 255 survive the round trip.
            writer.Write((byte)LootType);
            // BinaryWriter writes the string with a length prefix and throws on null, so
            // LootTypeStringArg needs a value before Serialize is called.
            writer.Write(LootTypeStringArg);
            writer.Write(MinDropCount);
            writer.Write(MaxDropCount);
        }

        public void Deserialize(BinaryReader reader)
        {
            ProbabilityPercentage = reader.ReadInt16();
            LootType = (LootDropType)reader.ReadByte();
            LootTypeStringArg = reader.ReadString();
            MinDropCount = reader.ReadInt32();
            MaxDropCount = reader.ReadInt32();
        }
    }
}
