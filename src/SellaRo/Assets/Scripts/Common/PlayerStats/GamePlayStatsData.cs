/*
 * Per-game counters plus a per-move list of floats, written and read as a fixed binary layout. The
 * layout is seven Int32 counters in declaration order, then an Int32 count and that many Singles.
 * Serialize and Deserialize must keep exactly the same order, or every later field is misread.
 * Reset returns the object to zero counters and an empty list so it can be reused.
 */
using Common.Assets.Scripts.Common;
using System.Collections.Generic;
using System.IO;

namespace SellaRo.Assets.Scripts.Common.PlayerStats
{
    public class GamePlayStatsData : IBinarySerializable
    {
        public int MoveGemCount { get; set; }
        public int ComboCount { get; set; }
        public int CascadeCount { get; set; }
        public int Match5CountStraightLine { get; set; }
        public int Match5CountCrossLine { get; set; }
        public int Match4Count { get; set; }
        public int EnergyChargeCount { get; set; }
        /// <summary>
        /// A public field initialised to an empty list; Deserialize and Reset act on this same
        /// instance.
        /// </summary>
        public List<float> EquavalentGemCountPerMove = new List<float>();

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(MoveGemCount);
            writer.Write(ComboCount);
            writer.Write(CascadeCount);
            writer.Write(Match5CountStraightLine);
            writer.Write(Match5CountCrossLine);
            writer.Write(Match4Count);
            writer.Write(EnergyChargeCount);
            // The count prefix tells Deserialize how many floats follow.
            writer.Write(EquavalentGemCountPerMove.Count);
            foreach (var equavalentGemCount in EquavalentGemCountPerMove)
            {
                writer.Write(equavalentGemCount);
            }
        }

        /// <summary>
        /// Appends the read floats to the existing list instead of replacing it, so read into a
        /// fresh instance or call Reset first to avoid keeping old entries.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            MoveGemCount = reader.ReadInt32();
            ComboCount = reader.ReadInt32();
            CascadeCount = reader.ReadInt32();
            Match5CountStraightLine = reader.ReadInt32();
            Match5CountCrossLine = reader.ReadInt32();
            Match4Count = reader.ReadInt32();
            EnergyChargeCount = reader.ReadInt32();
            // A count of zero or less reads no floats.
            var equavalentGemCountPerMoveCount = reader.ReadInt32();
            for (var i = 0; i < equavalentGemCountPerMoveCount; i++)
            {
                EquavalentGemCountPerMove.Add(reader.ReadSingle());
            }
        }

        public void Reset()
        {
            MoveGemCount = 0;
            ComboCount = 0;
            CascadeCount = 0;
            Match5CountStraightLine = 0;
            Match5CountCrossLine = 0;
            Match4Count = 0;
            EnergyChargeCount = 0;
            EquavalentGemCountPerMove.Clear();
        }
    }
}
