/*
 * Holds a daily campaign level's race, order, texts and scene name, and reads and writes them as a
 * binary record in a fixed field order.
 */
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common;
using System;
using System.IO;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Configs
{
    public class DailyCampaignLevelConfigData : IBinarySerializable
    {
        public GlobalCommon.CampaignRace Race { get; set; }
        public int Order { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public String SceneName { get; set; }


        /// <summary>
        /// Deserialize reads in this same order, Race as Int32 followed by three strings. Name,
        /// Description and SceneName must be non-null, because BinaryWriter.Write(string) throws on
        /// null.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.Write((Int32)Race);
            writer.Write(Order);
            writer.Write(Name);
            writer.Write(Description);
            writer.Write(SceneName);
        }

        public void Deserialize(BinaryReader reader)
        {
            Race = (GlobalCommon.CampaignRace)reader.ReadInt32();
            Order = reader.ReadInt32();
            Name = reader.ReadString();
            Description = reader.ReadString();
            SceneName = reader.ReadString();
        }
    }
}
