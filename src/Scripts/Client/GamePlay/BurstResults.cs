/*
 * Holds a serializable snapshot of one burst: the distinct gems and each contributing gem list,
 * reduced to location and element values. It is produced from live gems, either by BurstGroup or
 * by the static ToBurstResults here, and it is written as length-prefixed sections.
 */
using System.IO;
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using System.Linq;
namespace Scripts.Client.GamePlay
{
    public class BurstResults : IBinarySerializable
    {
        /// <summary>
        /// BurstGem is a struct, so the HashSet compares by value. Two entries with the same
        /// location and element collapse into one.
        /// </summary>
        public struct BurstGem : IBinarySerializable
        {
            public GemLocation LogicLocation;
            public GlobalCommon.GemElement Element;
            public void Serialize(BinaryWriter writer)
            {
                writer.Write(LogicLocation.X);
                writer.Write(LogicLocation.Y);
                // The element is written as a full Int32, and Deserialize reads it back at that
                // width.
                writer.Write((int)Element);
            }
            public void Deserialize(BinaryReader reader)
            {
                var x = reader.ReadInt32();
                var y = reader.ReadInt32();
                LogicLocation = new GemLocation(x, y);
                Element = (GlobalCommon.GemElement)reader.ReadInt32();
            }
        }

        public HashSet<BurstGem> Gems = new HashSet<BurstGem>();
        public List<List<BurstGem>> GemGroups = new List<List<BurstGem>>();

        /// <summary>
        /// The energy equals the number of distinct gems, and the element is taken from whichever
        /// gem the set enumerates first.
        /// </summary>
        public int GetChargedEnergy(out GlobalCommon.GemElement element)
        {
            element = Gems.MyFirst().Element;
            return Gems.Count;
        }

        /// <summary>
        /// Builds a single-group result. The gems sequence is enumerated twice, so it must yield
        /// the same items each time.
        /// </summary>
        public static BurstResults ToBurstResults(IEnumerable<Gem> gems)
        {
            var results = new BurstResults();
            foreach (Gem gem in gems)
            {
                results.Gems.Add(new BurstResults.BurstGem()
                {
                    Element = gem.Element,
                    LogicLocation = gem.LogicLocation
                });
            }

            List<BurstResults.BurstGem> burstGems = new List<BurstResults.BurstGem>();
            foreach (Gem gem in gems)
            {
                burstGems.Add(new BurstResults.BurstGem()
                {
                    Element = gem.Element,
                    LogicLocation = gem.LogicLocation
                });
            }

            results.GemGroups.Add(burstGems);
            return results;
        }

        public void Serialize(BinaryWriter writer)
        {
            // Layout: gem count, gems, group count, then for each group its count and gems.
            writer.Write(Gems.Count);
            foreach (var gem in Gems)
            {
                gem.Serialize(writer);
            }

            writer.Write(GemGroups.Count);
            foreach (var gemGroup in GemGroups)
            {
                writer.Write(gemGroup.Count);
                foreach (var gem in gemGroup)
                {
                    gem.Serialize(writer);
                }
            }
        }

        public void Deserialize(BinaryReader reader)
        {
            var gemsCount = reader.ReadInt32();
            // Unlike an append, the collections are replaced, so deserializing into a reused
            // instance does not accumulate old entries.
            Gems = new HashSet<BurstGem>();
            for (int i = 0; i < gemsCount; ++i)
            {
                var burstGem = new BurstGem();
                burstGem.Deserialize(reader);
                Gems.Add(burstGem);
            }

            var count = reader.ReadInt32();
            GemGroups = new List<List<BurstGem>>();
            for (int i = 0; i < count; ++i)
            {
                var gemCount = reader.ReadInt32();
                List<BurstGem> gemGroup = new List<BurstGem>();
                for (int j = 0; j < gemCount; ++j)
                {
                    var burstGem = new BurstGem();
                    burstGem.Deserialize(reader);
                    gemGroup.Add(burstGem);
                }
                GemGroups.Add(gemGroup);
            }
        }
    }
}
