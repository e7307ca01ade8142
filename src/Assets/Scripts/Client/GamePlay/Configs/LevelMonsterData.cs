/*
 * Describes one monster placed in a campaign level: its race, level order, wave, row, starting
 * ability charge, boss flag and two AI percentages, on top of the hero fields it inherits. The
 * binary form writes the inherited fields first and these after them, and Deserialize reads them
 * back in the same order.
 */
using System.Collections.Generic;
using System.IO;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Common.User;

namespace Assets.Scripts.Client.GamePlay.Configs
{
    public class LevelMonsterData : HeroData
    {
        public LevelMonsterData()
        {
        }

        public CampaignRace CampaignRace { get; set; }

        public int LevelOrder { get; set; }

        public int WaveIndex { get; set; }

        public bool IsFrontRow { get; set; }

        public int InitialAbilityChargePercentage { get; set; }

        public bool IsBoss { get; set; }

        public byte AIAbilityTendencyStupidityPercent { get; set; }

        public byte AIEvaluationStupidityPercent { get; set; }

        /// <summary>
        /// Fixed order and widths: the race as Int32, then three Int32/bool/Int32/bool fields, then
        /// two bytes. Deserialize relies on exactly this sequence.
        /// </summary>
        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);
            writer.Write((int)CampaignRace);
            writer.Write(LevelOrder);
            writer.Write(WaveIndex);
            writer.Write(IsFrontRow);
            writer.Write(InitialAbilityChargePercentage);
            writer.Write(IsBoss);
            writer.Write(AIAbilityTendencyStupidityPercent);
            writer.Write(AIEvaluationStupidityPercent);
        }

        /// <summary>
        /// The base fields are read first to mirror Serialize. Reading these in any other order
        /// would move bytes into the wrong properties.
        /// </summary>
        public override void Deserialize(BinaryReader reader)
        {
            base.Deserialize(reader);
            CampaignRace = (CampaignRace)reader.ReadInt32();
            LevelOrder = reader.ReadInt32();
            WaveIndex = reader.ReadInt32();
            IsFrontRow = reader.ReadBoolean();
            InitialAbilityChargePercentage = reader.ReadInt32();
            IsBoss = reader.ReadBoolean();
            AIAbilityTendencyStupidityPercent = reader.ReadByte();
            AIEvaluationStupidityPercent = reader.ReadByte();
        }

        /// <summary>
        /// Copies the listed inherited and own properties into a new object. AbilityLevels goes
        /// into a fresh list, so changing the clone's list leaves the source untouched. The
        /// source's AbilityLevels must not be null, or the foreach throws.
        /// </summary>
        public LevelMonsterData Clone()
        {
            var clone = new LevelMonsterData
            {
                OccupationName = OccupationName,
                HeroLevel = HeroLevel,
                Tier = Tier,
                CampaignRace = CampaignRace,
                LevelOrder = LevelOrder,
                WaveIndex = WaveIndex,
                IsFrontRow = IsFrontRow,
                InitialAbilityChargePercentage = InitialAbilityChargePercentage,
                IsBoss = IsBoss,
                AIAbilityTendencyStupidityPercent = AIAbilityTendencyStupidityPercent,
                AIEvaluationStupidityPercent = AIEvaluationStupidityPercent,
                AbilityLevels = new List<int>()
            };
            foreach (var abLevel in AbilityLevels)
            {
                clone.AbilityLevels.Add(abLevel);
            }
            return clone;
        }
    }
}
