/*
 * Holds a player's persistent profile: identity strings, an inventory of hero cards, three hero
 * sets each split into front and back rows keyed by position, currencies, campaign progress,
 * stamina, timers and pending rewards. Every set-editing method goes through
 * GetHeroesMapBySetIndex, which maps index 0, 1 or 2 to one pair of row dictionaries. Cards in set
 * rows are separate UserHeroData objects from the inventory cards, so UpdateHero and
 * IncrementExistingHeroCount visit every row to keep them in step. Serialize and Deserialize
 * handle the whole profile, nested data objects included, as one fixed-order binary record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs;

namespace SellaRo.Assets.Scripts.Common.User
{
	public class UserData : IBinarySerializable
	{
        public GlobalCommon.UserType Type;
		public int UserId;
		public string PlayerNickname = string.Empty;
		public string DevicePushNotificationToken = string.Empty;
		public string PlatformSpecificUserId = string.Empty; // For Game Center or Google Play or Facebook.
        public bool FacebookInvitedFriends;

		/// <summary>
		/// HeroId ties a card here to its copies in the set rows, and the lookups in this class
		/// take the first match.
		/// </summary>
		public List<UserHeroData> InventoryHeroes = new List<UserHeroData>();
		/// <summary>
		/// Only stored and persisted here, while GetHeroesMapBySetIndex accepts 0, 1 and 2 as set
		/// indices.
		/// </summary>
		public int EquippedSetIndex;
		/// <summary>
		/// Each row maps a position to the card standing there, and an empty position has no key at
		/// all, because SetHeroData and the delete methods remove the key instead of storing null.
		/// </summary>
		public Dictionary<int, UserHeroData> Set1FrontRowHeroes = new Dictionary<int, UserHeroData>();
        public Dictionary<int, UserHeroData> Set1BackRowHeroes = new Dictionary<int, UserHeroData>();
		public Dictionary<int, UserHeroData> Set2FrontRowHeroes = new Dictionary<int, UserHeroData>();
		public Dictionary<int, UserHeroData> Set2BackRowHeroes = new Dictionary<int, UserHeroData>();
		public Dictionary<int, UserHeroData> Set3FrontRowHeroes = new Dictionary<int, UserHeroData>();
		public Dictionary<int, UserHeroData> Set3BackRowHeroes = new Dictionary<int, UserHeroData>();

        public UserInventoryData InventoryData = new UserInventoryData();
        public UserCampaignData Campaign = new UserCampaignData();
        public DailyCampaignData DailyCampaign = new DailyCampaignData();
        public BattleFormationBuff.BattleFormationType UsedBattleFormationType;
        public bool RatedUs; // Whether user has rated us on Google Play/App Store.
        public int PortraitId;
        public int ConsequtiveLoginDayCount; // How many consequtive days the user has logged in.
        public short CurrentStamina;
        /// <summary>
        /// Both countdowns are persisted as their Int64 tick counts and rebuilt from them.
        /// </summary>
        public TimeSpan StaminaRefillCountDown = TimeSpan.Zero;
        public TimeSpan FreeGiftCountDown = TimeSpan.Zero;

        public List<UserPendingRewardData> UserPendingRewards = new List<UserPendingRewardData>();

		public UserData ()
		{
		}

		/// <summary>
		/// Adds the new hero card to the user's inventory.
		/// </summary>
		/// <param name="heroData">Hero data.</param>
        public void AddHero (UserHeroData heroData) 
		{
			// No duplicate check is made, so two cards with the same HeroId can both be added;
			// Deserialize also fills the inventory through this method.
			InventoryHeroes.Add( heroData);
		}

		/// <summary>
		/// Adds count to Experience by occupation name, not by HeroId, for the inventory card and
		/// for each set row. If a collection holds no matching card it is simply skipped, and no
		/// exception is thrown.
		/// </summary>
		public void IncrementExistingHeroCount(string occupationName, int count)
		{
			// FirstOrDefault means only the first matching card in the inventory is changed, even
			// when several share the occupation name.
			UserHeroData inventoryHero = InventoryHeroes.FirstOrDefault( (uh) => uh.OccupationName == occupationName);
			if( inventoryHero != null)
			{
				inventoryHero.Experience += count;
			}
			
			// Set rows hold their own UserHeroData objects, so raising the inventory card alone
			// would leave them unchanged; each row likewise updates only its first match.
			UserHeroData set1FrontRowHero = Set1FrontRowHeroes.Values.FirstOrDefault( (uh) => uh.OccupationName == occupationName);
			UserHeroData set1BackRowHero = Set1BackRowHeroes.Values.FirstOrDefault( (uh) => uh.OccupationName == occupationName);
			
			UserHeroData set2FrontRowHero = Set2FrontRowHeroes.Values.FirstOrDefault( (uh) => uh.OccupationName == occupationName);
			UserHeroData set2BackRowHero = Set2BackRowHeroes.Values.FirstOrDefault( (uh) => uh.OccupationName == occupationName);
			
			UserHeroData set3FrontRowHero = Set3FrontRowHeroes.Values.FirstOrDefault( (uh) => uh.OccupationName == occupationName);
			UserHeroData set3BackRowHero = Set3BackRowHeroes.Values.FirstOrDefault( (uh) => uh.OccupationName == occupationName);
			
			if( set1FrontRowHero != null)
			{
				set1FrontRowHero.Experience += count;
			}
			if( set1BackRowHero != null)
			{
				set1BackRowHero.Experience += count;
			}
			if( set2FrontRowHero != null)
			{
				set2FrontRowHero.Experience += count;
			}
			if( set2BackRowHero != null)
			{
				set2BackRowHero.Experience += count;
			}
			if( set3FrontRowHero != null)
			{
				set3FrontRowHero.Experience += count;
			}
			if( set3BackRowHero != null)
			{
				set3BackRowHero.Experience += count;
			}
		}

		/// <summary>
		/// Gets the hero card in inventory by the name of the hero.  This is currently used to find the leader hero.
		/// </summary>
		/// <returns>The inventory hero card.</returns>
		/// <param name="occupationName">Occupation name.</param>
        public UserHeroData GetInventoryHeroCard(string occupationName)
		{
            return InventoryHeroes.FirstOrDefault((uh) => uh.OccupationName == occupationName);
		}

        public void UpdateHero(UserHeroData newHeroData)
        {
            // Matching is by HeroId; when the inventory lacks the card the method throws before
            // any set row is touched.
            UserHeroData inventoryHero = InventoryHeroes.FirstOrDefault(u => u.HeroId == newHeroData.HeroId);
            if (inventoryHero == null)
            {
                throw new Exception("Update Hero data failed because you don't own this hero!");
            }

            // Replace the inventory one.
            inventoryHero.Set(newHeroData);

            // Also update any one in any set.
            foreach (KeyValuePair<int, UserHeroData> kvp in Set1FrontRowHeroes)
            {
                if (kvp.Value.HeroId == newHeroData.HeroId)
                {
                    // Set mutates the stored object in place, so no key is added or removed and
                    // the enumeration stays valid; every matching entry in the row is updated.
                    kvp.Value.Set(newHeroData);
                }
            }

            foreach (KeyValuePair<int, UserHeroData> kvp in Set1BackRowHeroes)
            {
                if (kvp.Value.HeroId == newHeroData.HeroId)
                {
                    kvp.Value.Set(newHeroData);
                }
            }

            foreach (KeyValuePair<int, UserHeroData> kvp in Set2FrontRowHeroes)
            {
                if (kvp.Value.HeroId == newHeroData.HeroId)
                {
                    kvp.Value.Set(newHeroData);
                }
            }

            foreach (KeyValuePair<int, UserHeroData> kvp in Set2BackRowHeroes)
            {
                if (kvp.Value.HeroId == newHeroData.HeroId)
                {
                    kvp.Value.Set(newHeroData);
                }
            }

            foreach (KeyValuePair<int, UserHeroData> kvp in Set3FrontRowHeroes)
            {
                if (kvp.Value.HeroId == newHeroData.HeroId)
                {
                    kvp.Value.Set(newHeroData);
                }
            }

            foreach (KeyValuePair<int, UserHeroData> kvp in Set3BackRowHeroes)
            {
                if (kvp.Value.HeroId == newHeroData.HeroId)
                {
                    kvp.Value.Set(newHeroData);
                }
            }
        }

		public void DeleteHero(UserHeroData heroData)
		{
			// Only the HeroId of the passed card is used.
			DeleteHero( heroData.HeroId);
		}

		public void DeleteHero(long heroId)
		{
			// A missing card throws before anything is removed, so on failure the inventory and
			// the set rows are left unchanged.
			UserHeroData inventoryHero = InventoryHeroes.FirstOrDefault( (uh) => uh.HeroId == heroId);
			if( inventoryHero == null)
			{
				throw new Exception( string.Format( "Delete Hero {0} failed as the hero doesn't exist!", heroId));
			}

			InventoryHeroes.Remove( inventoryHero);

			// The loop ends at the first match because removing a key from the dictionary
			// invalidates the Where enumeration over it; at most one position per row is cleared.
			foreach( KeyValuePair<int, UserHeroData> kvp in Set1FrontRowHeroes.Where( (kvp) => kvp.Value.HeroId == heroId))
			{
				Set1FrontRowHeroes.Remove(kvp.Key);
				break;
			}
			foreach( KeyValuePair<int, UserHeroData> kvp in Set1BackRowHeroes.Where( (kvp) => kvp.Value.HeroId == heroId))
			{
				Set1BackRowHeroes.Remove( kvp.Key);
				break;
			}

			foreach( KeyValuePair<int, UserHeroData> kvp in Set2FrontRowHeroes.Where( (kvp) => kvp.Value.HeroId == heroId))
			{
				Set2FrontRowHeroes.Remove( kvp.Key);
				break;
			}

			foreach( KeyValuePair<int, UserHeroData> kvp in Set2BackRowHeroes.Where( (kvp) => kvp.Value.HeroId == heroId))
			{
				Set2BackRowHeroes.Remove( kvp.Key);
				break;
			}

			foreach( KeyValuePair<int, UserHeroData> kvp in Set3FrontRowHeroes.Where( (kvp) => kvp.Value.HeroId == heroId))
			{
				Set3FrontRowHeroes.Remove( kvp.Key);
				break;
			}

			foreach( KeyValuePair<int, UserHeroData> kvp in Set3BackRowHeroes.Where( (kvp) => kvp.Value.HeroId == heroId))
			{
				Set3BackRowHeroes.Remove( kvp.Key);
				break;
			}
		}

		/// <summary>
		/// Equip the specified hero to the specified position in the set.
		/// </summary>
		/// <param name="heroData">Hero data.</param>
		/// <param name="setIndex">Set index.</param>
		/// <param name="isFrontRow">If set to <c>true</c> is front row.</param>
		/// <param name="position">Position.</param>
        public void EquipHero(UserHeroData heroData, int setIndex, bool isFrontRow, int position)
		{
            Dictionary<int, UserHeroData> backRowHeroes;
            Dictionary<int, UserHeroData> frontRowHeroes;
            // Throws for any set index other than 0, 1 or 2.
            GetHeroesMapBySetIndex( setIndex, out frontRowHeroes, out backRowHeroes);
			
            UserHeroData heroInPosition;
			if( isFrontRow)
			{
				// TryGetValue leaves heroInPosition null when the position is empty.
				frontRowHeroes.TryGetValue( position, out heroInPosition);
				// This is a reference comparison against the object stored at the position, not a
				// HeroId comparison.
				if( heroInPosition == heroData)
				{
					throw new Exception("You can't equip this hero as it's currently being equipped!");
				}
			}
			else
			{
				backRowHeroes.TryGetValue( position, out heroInPosition);
				if( heroInPosition == heroData)
				{
					throw new Exception("You can't equip this hero as it's currently being equipped!");
				}
			}
			
			// The old occupant must be removed first because Dictionary.Add throws when the
			// position key already exists.
			if( heroInPosition != null)
			{
				// Remove current hero occupying the position.
				if( isFrontRow)
				{
					frontRowHeroes.Remove( position);
				}
				else
				{
					backRowHeroes.Remove( position);
				}
			}
			
			// Put hero in new position.
			if( isFrontRow)
			{
                // A copy is stored, so later changes to heroData do not reach the set; UpdateHero
                // and IncrementExistingHeroCount bring such copies up to date.
                frontRowHeroes.Add(position, new UserHeroData(heroData));
			}
			else
			{
                backRowHeroes.Add(position, new UserHeroData(heroData));
			}
		}

		/// <summary>
		/// Unequips the specified hero from the set.
		/// </summary>
		/// <param name="heroData">Hero data.</param>
		/// <param name="setIndex">Set index.</param>
        public void UnequipHero(UserHeroData heroData, int setIndex)
		{
			Dictionary<int, UserHeroData> backRowHeroes;
			Dictionary<int, UserHeroData> frontRowHeroes;
			GetHeroesMapBySetIndex( setIndex, out frontRowHeroes, out backRowHeroes);

            // The front row is searched first, and the back row only when the front has no card
            // with this HeroId; only the first match is removed.
            if (frontRowHeroes.Any(h => h.Value.HeroId == heroData.HeroId))
			{
				KeyValuePair<int, UserHeroData> kvp = frontRowHeroes.FirstOrDefault( (kvp2) => kvp2.Value.HeroId == heroData.HeroId);
				frontRowHeroes.Remove( kvp.Key);
			}
			else if( backRowHeroes.Any( (h) => h.Value.HeroId == heroData.HeroId))
			{
				KeyValuePair<int, UserHeroData> kvp = backRowHeroes.FirstOrDefault( (kvp2) => kvp2.Value.HeroId == heroData.HeroId);
				backRowHeroes.Remove( kvp.Key);
			}
			else
			{
				// Reached when neither row of the chosen set holds the HeroId.
				throw new Exception("Unequip hero failed as it's not equipped!");
			}
		}

		public void ExchangePosition( int setIndex, bool hero1IsFrontRow, int hero1Position, bool hero2IsFrontRow, int hero2Position)
		{
			// Swapping a slot with itself is rejected; the same position number in opposite rows
			// counts as two distinct slots.
			if( hero1IsFrontRow == hero2IsFrontRow && hero1Position == hero2Position)
			{
				throw new Exception("You must exchange position for two different heroes!");
			}

			// Both slots are read before either is written, so the second write cannot pick up the
			// result of the first.
			UserHeroData hero1Card = GetHeroData( setIndex, hero1IsFrontRow, hero1Position);
			UserHeroData hero2Card = GetHeroData( setIndex, hero2IsFrontRow, hero2Position);

			// Either slot may be empty. For example, with A at front position 0 and back position
			// 2 empty, hero1Card is A and hero2Card is null, so A is written to back 2 and front 0
			// is removed, which moves A.
			SetHeroData( hero1Card, setIndex, hero2IsFrontRow, hero2Position);
			SetHeroData( hero2Card, setIndex, hero1IsFrontRow, hero1Position);
		}

        public UserHeroData GetHeroData(int setIndex, bool isFrontRow, int position)
		{
            Dictionary<int, UserHeroData> backRowHeroes;
            Dictionary<int, UserHeroData> frontRowHeroes;
			GetHeroesMapBySetIndex( setIndex, out frontRowHeroes, out backRowHeroes);

            UserHeroData hero;
			if( isFrontRow)
			{
				bool found = frontRowHeroes.TryGetValue( position, out hero);
				// TryGetValue already yields null on a miss, so both branches return null for an
				// empty position.
				return found ? hero : null;
			}
			else
			{
				bool found = backRowHeroes.TryGetValue( position, out hero);
				return found ? hero : null;
			}
		}

        private void SetHeroData(UserHeroData hero, int setIndex, bool isFrontRow, int position)
		{
            Dictionary<int, UserHeroData> backRowHeroes;
            Dictionary<int, UserHeroData> frontRowHeroes;
			GetHeroesMapBySetIndex( setIndex, out frontRowHeroes, out backRowHeroes);

			if( isFrontRow)
			{
                if (hero != null)
				{
                    // The indexer overwrites an occupied position or adds a new key, unlike Add
                    // used in EquipHero.
                    frontRowHeroes[position] = hero;
				}
				else
				{
					frontRowHeroes.Remove( position);
				}
			}
			else
			{
                if (hero != null)
				{
                    backRowHeroes[position] = hero;
				}
				else
				{
					backRowHeroes.Remove( position);
				}
			}
		}

        /// <summary>
        /// Gets the hero maps (front row and back row) by set index.
		/// </summary>
		/// <param name="setIndex">Set index.</param>
		/// <param name="frontRowHeroes">Front row heroes.</param>
		/// <param name="backRowHeroes">Back row heroes.</param>
        public void GetHeroesMapBySetIndex(int setIndex, out Dictionary<int, UserHeroData> frontRowHeroes, out Dictionary<int, UserHeroData> backRowHeroes)
		{
			// Index 0 selects set 1, 1 selects set 2 and 2 selects set 3.
			if( setIndex == 0)
			{
				frontRowHeroes = Set1FrontRowHeroes;
				backRowHeroes = Set1BackRowHeroes;
			}
			else if( setIndex == 1)
			{
				frontRowHeroes = Set2FrontRowHeroes;
				backRowHeroes = Set2BackRowHeroes;
			}
			else if( setIndex == 2)
			{
				frontRowHeroes = Set3FrontRowHeroes;
				backRowHeroes = Set3BackRowHeroes;
			}
			else
			{
				throw new Exception("bad set index!");
			}
		}

		#region IBinarySerializable implementation

		/// <summary>
		/// No version or length header is written, so the field order here must match Deserialize
		/// exactly, field for field.
		/// </summary>
		public void Serialize(BinaryWriter writer)
		{
			writer.Write( (int) Type);
            writer.Write(UserId);
            writer.Write(EquippedSetIndex);
			// BinaryWriter.Write(string) throws on null and writes a length prefix, which is why
			// these strings default to string.Empty.
			writer.Write(PlayerNickname);
			writer.Write(DevicePushNotificationToken);
			writer.Write(PlatformSpecificUserId);
			writer.Write( FacebookInvitedFriends);

			InventoryData.Serialize( writer);

            writer.Write(InventoryHeroes.Count);
            foreach (UserHeroData hero in InventoryHeroes) 
			{
				hero.Serialize( writer);
            }

            // Each row is written as its entry count followed by (position, hero card) pairs, in
            // front-then-back order for sets 1 to 3.
            writer.Write(Set1FrontRowHeroes.Count);
            foreach (KeyValuePair<int, UserHeroData> kvp in Set1FrontRowHeroes)
            {
                writer.Write(kvp.Key);
                kvp.Value.Serialize(writer);
            }

            writer.Write(Set1BackRowHeroes.Count);
            foreach (KeyValuePair<int, UserHeroData> kvp in Set1BackRowHeroes)
            {
                writer.Write(kvp.Key);
                kvp.Value.Serialize(writer);
            }

            writer.Write(Set2FrontRowHeroes.Count);
            foreach (KeyValuePair<int, UserHeroData> kvp in Set2FrontRowHeroes)
            {
                writer.Write(kvp.Key);
                kvp.Value.Serialize(writer);
            }

            writer.Write(Set2BackRowHeroes.Count);
            foreach (KeyValuePair<int, UserHeroData> kvp in Set2BackRowHeroes)
            {
                writer.Write(kvp.Key);
                kvp.Value.Serialize(writer);
            }

            writer.Write(Set3FrontRowHeroes.Count);
            foreach (KeyValuePair<int, UserHeroData> kvp in Set3FrontRowHeroes)
            {
                writer.Write(kvp.Key);
                kvp.Value.Serialize(writer);
            }

            writer.Write(Set3BackRowHeroes.Count);
            foreach (KeyValuePair<int, UserHeroData> kvp in Set3BackRowHeroes)
            {
                writer.Write(kvp.Key);
                kvp.Value.Serialize(writer);
            }

			Campaign.Serialize( writer);

            // A presence flag precedes the daily campaign so that a null value can round-trip.
            writer.Write(DailyCampaign != null);
			if( DailyCampaign != null)
			{
				DailyCampaign.Serialize( writer);
			}

			writer.Write( RatedUs);
            writer.Write(PortraitId);
            writer.Write(ConsequtiveLoginDayCount);
            writer.Write( CurrentStamina);
            writer.Write(StaminaRefillCountDown.Ticks);
            writer.Write( FreeGiftCountDown.Ticks);

            // Pending rewards are written as a count followed by each reward's own record.
            writer.Write(UserPendingRewards.Count);
            foreach (UserPendingRewardData pendingReward in UserPendingRewards)
			{
                pendingReward.Serialize( writer);
			}
		}

		/// <summary>
		/// Reads in Serialize's order, and the whole profile can be reloaded because the lists and
		/// rows are cleared and nested objects are replaced before reading.
		/// </summary>
		public void Deserialize(BinaryReader reader)
		{
			Type = (GlobalCommon.UserType) reader.ReadInt32();
            UserId = reader.ReadInt32();
            EquippedSetIndex = reader.ReadInt32();
			PlayerNickname = reader.ReadString();
			DevicePushNotificationToken = reader.ReadString();
			PlatformSpecificUserId = reader.ReadString();
			FacebookInvitedFriends = reader.ReadBoolean();

			// A fresh inventory object replaces the old one, so references to the previous
			// instance keep the old values.
			InventoryData = new UserInventoryData();
			InventoryData.Deserialize( reader);

            int heroCount = reader.ReadInt32();
            // The inventory is cleared before refilling through AddHero.
            InventoryHeroes.Clear();
            for (int i = 0; i < heroCount; i++)
            {
                UserHeroData hero = new UserHeroData();
                hero.Deserialize(reader);
				AddHero( hero);
            }

            Set1FrontRowHeroes.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int index = reader.ReadInt32();
                UserHeroData hero = new UserHeroData();
                hero.Deserialize(reader);
                // Add throws if the stream holds the same position twice in one row.
                Set1FrontRowHeroes.Add(index, hero);
            }

            Set1BackRowHeroes.Clear();
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int index = reader.ReadInt32();
                UserHeroData hero = new UserHeroData();
                hero.Deserialize(reader);
                Set1BackRowHeroes.Add(index, hero);
            }

            Set2FrontRowHeroes.Clear();
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int index = reader.ReadInt32();
                UserHeroData hero = new UserHeroData();
                hero.Deserialize(reader);
                Set2FrontRowHeroes.Add(index, hero);
            }

            Set2BackRowHeroes.Clear();
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int index = reader.ReadInt32();
                UserHeroData hero = new UserHeroData();
                hero.Deserialize(reader);
                Set2BackRowHeroes.Add(index, hero);
            }

            Set3FrontRowHeroes.Clear();
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int index = reader.ReadInt32();
                UserHeroData hero = new UserHeroData();
                hero.Deserialize(reader);
                Set3FrontRowHeroes.Add(index, hero);
            }

            Set3BackRowHeroes.Clear();
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int index = reader.ReadInt32();
                UserHeroData hero = new UserHeroData();
                hero.Deserialize(reader);
                Set3BackRowHeroes.Add(index, hero);
            }

			// A new campaign object is needed because UserCampaignData.Deserialize adds into its
			// existing star map.
			Campaign = new UserCampaignData();
			Campaign.Deserialize( reader);

			bool hasDailyCampaign = reader.ReadBoolean();
			if( hasDailyCampaign)
			{
				// The daily campaign is read only when the presence flag is true.
				DailyCampaign = new DailyCampaignData();
				DailyCampaign.Deserialize( reader);
			}

			RatedUs = reader.ReadBoolean();
            PortraitId = reader.ReadInt32();
            ConsequtiveLoginDayCount = reader.ReadInt32();
            CurrentStamina = reader.ReadInt16();
            // The tick counts written by Serialize rebuild the countdowns exactly.
            StaminaRefillCountDown = new TimeSpan( reader.ReadInt64());
            FreeGiftCountDown = new TimeSpan( reader.ReadInt64());

            // The reward list is cleared before reading, then refilled from the stored count.
            UserPendingRewards.Clear();
			int rCount = reader.ReadInt32();
			for( int i = 0; i < rCount; i++)
			{
                UserPendingRewardData pendingReward = new UserPendingRewardData();
                pendingReward.Deserialize( reader);
                UserPendingRewards.Add( pendingReward);
			}
		}

        #endregion
    }
}
