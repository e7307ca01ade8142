/*
 * Holds one campaign level's settings and reads and writes them as a single binary record through
 * IBinarySerializable. Serialize and Deserialize must handle the same fields in the same order and
 * at the same widths, because the stream carries no field names. The scalar fields come first,
 * then two loot lists. Each loot list is written as an Int32 count followed by that many
 * LootDropItemData records.
 */
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace Assets.Scripts.Client.GamePlay.Configs
{
    public class CampaignLevelConfigData : IBinarySerializable
    {
        public int LevelId { get; set; }
        public GlobalCommon.CampaignRace Race { get; set; }
        public int Order { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public String SceneName { get; set; }
        public byte MythrilDrop { get; set; }
        /// <summary>
        /// Both drop rates are stored as signed 16-bit values, so any rate written must fit in
        /// -32768..32767.
        /// </summary>
        public Int16 ElementShardDropRateOf10000 { get; set; }
        public Int16 FirstTimeElementShardDropRateOf10000 { get; set; }
        public GlobalCommon.GemElement ElementShardDropElement { get; set; }
        /// <summary>
        /// Both lists are created with the object, and Deserialize appends to them. Deserializing
        /// twice into the same instance therefore adds the loot entries a second time.
        /// </summary>
        public List<SellaRo.Assets.Scripts.Client.GamePlay.Configs.LootDropItemData> LootDropsFirstTime = new List<SellaRo.Assets.Scripts.Client.GamePlay.Configs.LootDropItemData>();
        public List<SellaRo.Assets.Scripts.Client.GamePlay.Configs.LootDropItemData> LootDropsAfterwards = new List<SellaRo.Assets.Scripts.Client.GamePlay.Configs.LootDropItemData>();

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(LevelId);
            // Race is written as a full Int32, while ElementShardDropElement is written as a
            // single byte. Deserialize reads them back at these same widths, so widening or
            // narrowing either one here requires the matching change there.
            writer.Write((Int32)Race);
            writer.Write(Order);
            // BinaryWriter.Write(string) throws on null, so Name, Description and SceneName must
            // all be set before serializing.
            writer.Write(Name);
            writer.Write(Description);
            writer.Write(SceneName);
            writer.Write(MythrilDrop);
            writer.Write(ElementShardDropRateOf10000);
            writer.Write(FirstTimeElementShardDropRateOf10000);
            writer.Write((byte)ElementShardDropElement);

            // The count prefix tells Deserialize how many item records to read before the next
            // count begins.
            writer.Write(LootDropsFirstTime.Count);
            foreach (var lootItem in LootDropsFirstTime)
            {
                lootItem.Serialize(writer);
            }
            writer.Write(LootDropsAfterwards.Count);
            foreach (var lootItem in LootDropsAfterwards)
            {
                lootItem.Serialize(writer);
            }
        }

        public void Deserialize(BinaryReader reader)
        {
            LevelId = reader.ReadInt32();
            Race = (GlobalCommon.CampaignRace)reader.ReadInt32();
            Order = reader.ReadInt32();
            Name = reader.ReadString();
            Description = reader.ReadString();
            SceneName = reader.ReadString();
            MythrilDrop = reader.ReadByte();
            ElementShardDropRateOf10000 = reader.ReadInt16();
            FirstTimeElementShardDropRateOf10000 = reader.ReadInt16();
            ElementShardDropElement = (GlobalCommon.GemElement)reader.ReadByte();

            // A zero or negative count skips the loop and leaves the list as it was.
            int lootCountFirstTime = reader.ReadInt32();
            for (int i = 0; i < lootCountFirstTime; ++i)
            {
                var lootItem = new SellaRo.Assets.Scripts.Client.GamePlay.Configs.LootDropItemData();
                lootItem.Deserialize(reader);
                LootDropsFirstTime.Add(lootItem);
            }
            int lootCountAfterwards = reader.ReadInt32();
            for (int i = 0; i < lootCountAfterwards; ++i)
            {
                var lootItem = new SellaRo.Assets.Scripts.Client.GamePlay.Configs.LootDropItemData();
                lootItem.Deserialize(reader);
                LootDropsAfterwards.Add(lootItem);
            }
        }
    }
}
