/*
 * A hero's occupation, level, tier and ability levels, written and read as binary. The layout is a
 * length-prefixed string, Int32 level, tier as Int32, then an Int32 count followed by that many
 * Int32 levels. Serialize and Deserialize are virtual and must stay in the same order. The nested
 * AbilityData pairs an ability name with a passive flag in its own two-field layout.
 */
using Common.Assets.Scripts.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SellaRo.Assets.Scripts.Common.User
{
    public class HeroData : IBinarySerializable
    {
        public string OccupationName { get; set; }

        public int HeroLevel { get; set; }

        public HeroTier Tier { get; set; }

        /// <summary>
        /// A public field initialised empty; Deserialize appends to it rather than replacing it.
        /// </summary>
        public List<int> AbilityLevels = new List<int>();

        public virtual void Serialize(BinaryWriter writer)
        {
            // OccupationName must not be null, because BinaryWriter.Write(string) throws on null.
            writer.Write(OccupationName);
            writer.Write(HeroLevel);
            // The tier is stored as its int value; Deserialize casts it back without checking that
            // the value is defined.
            writer.Write((int)Tier);
            writer.Write(AbilityLevels.Count);
            foreach (var abilityLevel in AbilityLevels)
            {
                writer.Write(abilityLevel);
            }
        }

        /// <summary>
        /// Read into a fresh instance, since the ability levels are appended to any already
        /// present.
        /// </summary>
        public virtual void Deserialize(BinaryReader reader)
        {
            OccupationName = reader.ReadString();
            HeroLevel = reader.ReadInt32();
            Tier = (HeroTier)reader.ReadInt32();
            var abilityLevelCount = reader.ReadInt32();
            for (var i = 0; i < abilityLevelCount; i++)
            {
                var abilityLevel = reader.ReadInt32();
                AbilityLevels.Add(abilityLevel);
            }
        }

        public class AbilityData : IBinarySerializable
        {
            public string AbilityName;
            public bool IsPassiveAbility;

            public AbilityData(string abilityName, bool isPassive)
            {
                SetValue(abilityName, isPassive);
            }

            /// <summary>
            /// Copies the name and flag from another instance, so the two can then change
            /// independently.
            /// </summary>
            public AbilityData(AbilityData another)
            {
                SetValue(another.AbilityName, another.IsPassiveAbility);
            }

            /// <summary>
            /// Leaves AbilityName null, so Serialize would throw until a name is set.
            /// </summary>
            public AbilityData()
            {
            }

            public void Serialize(BinaryWriter writer)
            {
                writer.Write(AbilityName);
                writer.Write(IsPassiveAbility);
            }

            public void Deserialize(BinaryReader reader)
            {
                AbilityName = reader.ReadString();
                IsPassiveAbility = reader.ReadBoolean();
            }

            /// <summary>
            /// Represents no ability as an empty name that is not passive.
            /// </summary>
            public static AbilityData NoAbility()
            {
                return new AbilityData(string.Empty, false);
            }

            public void SetValue(string abilityName, bool isPassive)
            {
                AbilityName = abilityName;
                IsPassiveAbility = isPassive;
            }
        }
    }
}
