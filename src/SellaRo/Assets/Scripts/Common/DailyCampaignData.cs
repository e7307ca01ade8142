using System;
using System.IO;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common
{
    /// <summary>
    /// Progress in today's daily campaign (the rift): its race, the current level, whether all its
    /// levels are cleared, and the time left before it closes.
    /// </summary>
    public class DailyCampaignData : IBinarySerializable
    {
        public GlobalCommon.CampaignRace Race;
        public int LevelOrder; // Current level order.
        public bool Finished;
        public TimeSpan CountDown = TimeSpan.Zero;

        public void Serialize(BinaryWriter writer)
        {
            writer.Write((int)Race);
            writer.Write(LevelOrder);
            writer.Write(Finished);
            // Stored as a tick count, like the user's other timers.
            writer.Write(CountDown.Ticks);
        }

        public void Deserialize(BinaryReader reader)
        {
            Race = (GlobalCommon.CampaignRace)reader.ReadInt32();
            LevelOrder = reader.ReadInt32();
            Finished = reader.ReadBoolean();
            CountDown = new TimeSpan(reader.ReadInt64());
        }
    }
}
