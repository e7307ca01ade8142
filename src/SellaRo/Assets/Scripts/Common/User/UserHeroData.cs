/*
 * Represents one owned hero card: the HeroData fields plus a 64-bit card id, experience and
 * ability upgrade points. A card is created blank for deserialization, as a copy of another card,
 * or from a HeroData template with a fresh id. Set copies every field, id included, into an
 * existing card, so callers that hold the object see the change. The binary form is the base
 * HeroData record followed by id, experience and points.
 */
using System;
using System.IO;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common.User
{
    /// <summary>
    /// Represents the hero card inside a user's inventory.
    /// </summary>
	public class UserHeroData : HeroData
	{
        public long HeroId;
        public int Experience;
		public byte AbilityUpgradePoints;

        /// <summary>
        /// This constructor yields a blank card for Deserialize to fill, with the occupation set to
        /// empty rather than null.
        /// </summary>
        public UserHeroData()
        {
			OccupationName = string.Empty;
        }

        /// <summary>
        /// The copy keeps the same HeroId, so the copy and the original match each other in HeroId
        /// lookups.
        /// </summary>
        public UserHeroData(UserHeroData other)
        {
            Set( other);
        }

        public UserHeroData(HeroData heroData, int experience = 0)
        {
            OccupationName = heroData.OccupationName;
            HeroLevel = heroData.HeroLevel;
            Tier = heroData.Tier;
            AbilityLevels.Clear();
            foreach( int level in heroData.AbilityLevels)
            {
                AbilityLevels.Add( level);
            }
            // The id comes from the local clock's tick count, raised past the last issued id so
            // cards created within the same tick still get distinct ids.
            HeroId = GenerateNewHeroId();
            Experience = experience;
            AbilityUpgradePoints = 0;
        }

		public override void Serialize (BinaryWriter writer)
		{
			base.Serialize (writer);
            writer.Write( HeroId);
			writer.Write( Experience);
			writer.Write( AbilityUpgradePoints);
		}

		public override void Deserialize (BinaryReader reader)
		{
			base.Deserialize (reader);
            HeroId = reader.ReadInt64();
			Experience = reader.ReadInt32();
			AbilityUpgradePoints = reader.ReadByte();
		}

        public void Set(UserHeroData heroData)
        {
            // Without this guard, AbilityLevels.Clear would empty the very list the loop below
            // copies from, and the card would lose its ability levels.
            if (heroData == this)
            {
                return;
            }

            HeroId = heroData.HeroId;
            Experience = heroData.Experience;
            AbilityUpgradePoints = heroData.AbilityUpgradePoints;

            OccupationName = heroData.OccupationName;
            HeroLevel = heroData.HeroLevel;
            Tier = heroData.Tier;
            AbilityLevels.Clear();
            foreach( int level in heroData.AbilityLevels)
            {
                AbilityLevels.Add( level);
            }
        }

        private static long lastHeroId;
        private static readonly object heroIdLock = new object();

        /// <summary>
        /// The lock serializes concurrent callers. For example, if the clock reads 500 twice in a
        /// row, the first call returns 500 and the second returns 501, while lastHeroId starts at
        /// zero on each run.
        /// </summary>
        private static long GenerateNewHeroId()
        {
            lock (heroIdLock)
            {
                long newId = DateTime.Now.Ticks;
                if (newId <= lastHeroId)
                {
                    newId = lastHeroId + 1;
                }
                lastHeroId = newId;
                return newId;
            }
        }
	}
}
