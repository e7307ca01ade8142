/*
 * Stores a player's campaign position (current race and level order) and the star count earned on
 * each level, grouped by race. Serialize writes the race, the level order and the nested star map
 * as Int32 values, and Deserialize reads them back in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common.User
{
	public class UserCampaignData : IBinarySerializable
	{
		public const int LevelCountInCampaign = 3; // 3 levels per race

        public GlobalCommon.CampaignRace Race;
        public int LevelOrder; // Current level order.
        /// <summary>
        /// Maps race to an inner map of level order to star count.
        /// </summary>
        public Dictionary<GlobalCommon.CampaignRace, Dictionary<int, int>> StarCountMap = new Dictionary<GlobalCommon.CampaignRace, Dictionary<int, int>>();

		public UserCampaignData()
		{
		}

		#region IBinarySerializable implementation

		public void Serialize(BinaryWriter writer)
		{
			writer.Write( (int) Race);
			writer.Write( LevelOrder);
			// Each race entry is written as its key, its level count, then one (level order, star
			// count) pair per level.
			writer.Write( StarCountMap.Count);
			foreach(KeyValuePair<GlobalCommon.CampaignRace, Dictionary<int, int>> kvp in StarCountMap)
			{
				writer.Write( (int) kvp.Key);
				writer.Write( kvp.Value.Count);
				foreach(KeyValuePair<int, int> kvp2 in kvp.Value)
				{
					writer.Write( kvp2.Key);
					writer.Write( kvp2.Value);
				}
			}
		}

		public void Deserialize(BinaryReader reader)
		{
			Race = (GlobalCommon.CampaignRace) reader.ReadInt32();
			LevelOrder = reader.ReadInt32();

			int mapCount = reader.ReadInt32 ();
			for (int i = 0; i < mapCount; i++) 
			{
				GlobalCommon.CampaignRace race = (GlobalCommon.CampaignRace)reader.ReadInt32 ();

				int count = reader.ReadInt32 ();
				Dictionary<int, int> levelInfoMap = new Dictionary<int, int>();
				for (int j = 0; j < count; j++) 
				{
					int levelOrder = reader.ReadInt32();
					int star = reader.ReadInt32();

					levelInfoMap.Add (levelOrder, star);
				}
				// Entries are added to whatever the map already holds, and Add throws if a race
				// key is read that the map already contains.
				StarCountMap.Add (race, levelInfoMap);
			}
		}

		#endregion
	}
}
