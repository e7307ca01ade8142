// Server stand-in (replaces the game server's database): one UserData per user in memory, and the server's own data read from src.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Client.GamePlay.Configs;
using Assets.Scripts.Client.Common;
using Common.Assets.Scripts.Common;
using Scripts.Client.GamePlay.Hero;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.Hero;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class UserStore
	{
		/// <summary>
		/// How many heroes a new user gets, equipped in the front row of the first set: one, as the
		/// client's first-run tutorials expect (Area1 level 1 brings the second card, and the
		/// inventory tutorial goes on once exactly two heroes are equipped).
		/// </summary>
		const int StartHeroCount = 1;

		readonly Dictionary<long, UserData> m_Users = new Dictionary<long, UserData>();
		long m_LastHeroId = DateTime.Now.Ticks;

		public readonly int MajorVersion;
		public readonly int MinorVersion;
		/// <summary>
		/// The hero data of ConfigFiles, read with the game's own HeroFactory.
		/// </summary>
		public readonly HeroFactory Heroes = new HeroFactory();
		/// <summary>
		/// The campaign levels and their monsters of ConfigFiles, read with the game's own GamePlayConfigManager.
		/// </summary>
		public readonly GamePlayConfigManager Levels = new GamePlayConfigManager();
		/// <summary>
		/// The fights joined and not yet reported, by fight id.
		/// </summary>
		public readonly Dictionary<long, CampaignFight> Fights = new Dictionary<long, CampaignFight>();
		/// <summary>
		/// The extra reward each fight's end offered for watching an ad, by its id.
		/// </summary>
		public readonly Dictionary<int, KeyValuePair<long, SellaRo.Assets.Scripts.Common.ClientRewards.ClientRewardBase>> ExtraRewards =
			new Dictionary<int, KeyValuePair<long, SellaRo.Assets.Scripts.Common.ClientRewards.ClientRewardBase>>();
		/// <summary>
		/// The stats of each user's last game.
		/// </summary>
		public readonly Dictionary<long, SellaRo.Assets.Scripts.Common.PlayerStats.GamePlayStatsData> LastGameStats =
			new Dictionary<long, SellaRo.Assets.Scripts.Common.PlayerStats.GamePlayStatsData>();
		public readonly System.Random Random = new System.Random();
		/// The experience (hero cards) each level needs, from ConfigFiles/UserHeroExpTable, read with the game's own class.
		/// </summary>
		public readonly UserHeroExperienceManager HeroExperience = new UserHeroExperienceManager();
		/// <summary>
		/// The day of each user's last login.
		/// </summary>
		public readonly Dictionary<long, DateTime> LastLoginDays = new Dictionary<long, DateTime>();
		public Func<DateTime> Today = () => DateTime.Today;
		public Func<DateTime> Now = () => DateTime.Now;
		/// <summary>
		/// When each user's stamina was last brought up to date.
		/// </summary>
		readonly Dictionary<long, DateTime> m_StaminaTimes = new Dictionary<long, DateTime>();
		/// <summary>
		/// When each user may have the next free gift.
		/// </summary>
		public readonly Dictionary<long, DateTime> NextFreeGifts = new Dictionary<long, DateTime>();
		/// <summary>
		/// What each user sent as feedback, oldest first.
		/// </summary>
		public readonly Dictionary<long, List<string>> Feedback = new Dictionary<long, List<string>>();
		/// <summary>
		/// The Facebook account each user connected.
		/// </summary>
		public readonly Dictionary<long, string> FacebookIds = new Dictionary<long, string>();

		/// <summary>
		/// Reads src/Resources/ClientVersion (major, minor, build, one a line) and, when there,
		/// src/Bundles/ConfigFiles/HeroFactory, GamePlayConfigs and UserHeroExpTable.
		/// </summary>
		public UserStore(string srcDirectory)
		{
			string versionFile = FindFile(Path.Combine(srcDirectory, "Resources"), "ClientVersion");
			if (versionFile == null)
			{
				throw new FileNotFoundException("No ClientVersion under " + Path.Combine(srcDirectory, "Resources"));
			}
			string[] version = File.ReadAllLines(versionFile);
			MajorVersion = int.Parse(version[0]);
			MinorVersion = int.Parse(version[1]);

			string levelFile = FindFile(Path.Combine(srcDirectory, "Bundles", "ConfigFiles"), "GamePlayConfigs");
			if (levelFile != null)
			{
				using (BinaryReader reader = new BinaryReader(File.OpenRead(levelFile)))
				{
					Levels.Deserialize(reader);
				}
			}

			string expFile = FindFile(Path.Combine(srcDirectory, "Bundles", "ConfigFiles"), "UserHeroExpTable");
			if (expFile != null)
			{
				using (BinaryReader reader = new BinaryReader(File.OpenRead(expFile)))
				{
					HeroExperience.Deserialize(reader);
				}
			}

			string heroFile = FindFile(Path.Combine(srcDirectory, "Bundles", "ConfigFiles"), "HeroFactory");
			if (heroFile == null)
			{
				Console.WriteLine("No HeroFactory data in src/Bundles/ConfigFiles: new users get no heroes.");
				return;
			}
			using (BinaryReader reader = new BinaryReader(File.OpenRead(heroFile)))
			{
				Heroes.Deserialize(reader);
			}
		}

		/// <summary>
		/// The heroes a user may own: the occupations that are neither monsters nor out of date.
		/// </summary>
		public IEnumerable<HeroOccupation> PlayableOccupations
		{
			get { return Heroes.Occupations.Where(o => !o.IsMonster && !o.IsOutDated); }
		}

		public UserData Find(long userId)
		{
			UserData user;
			return m_Users.TryGetValue(userId, out user) ? user : null;
		}

		/// <summary>
		/// The user that signed in with this Game Center or Google Play account; null for an empty id.
		/// </summary>
		public UserData FindByPlatformId(string platformSpecificUserId)
		{
			if (string.IsNullOrEmpty(platformSpecificUserId))
			{
				return null;
			}
			return m_Users.Values.FirstOrDefault(u => u.PlatformSpecificUserId == platformSpecificUserId);
		}

		/// <summary>
		/// A new user as the client needs one: full stamina, the startup resources, the campaign at
		/// Area1 level 1, and the first playable heroes of the hero data equipped in set 1.
		/// </summary>
		public UserData CreateUser(string platformSpecificUserId)
		{
			UserData user = NewUser(m_Users.Count + 1, platformSpecificUserId);
			m_Users.Add(user.UserId, user);
			return user;
		}

		/// <summary>
		/// Puts a new user's data in place of the known user's (same id and platform id).
		/// </summary>
		public UserData ResetUser(int userId)
		{
			UserData user = NewUser(userId, m_Users[userId].PlatformSpecificUserId);
			m_Users[userId] = user;
			return user;
		}

		UserData NewUser(int userId, string platformSpecificUserId)
		{
			UserData user = new UserData();
			user.UserId = userId;
			user.Type = GlobalCommon.UserType.NormalUser;
			user.PlatformSpecificUserId = platformSpecificUserId ?? string.Empty;
			user.CurrentStamina = GlobalCommon.UserFullStamina;
			user.InventoryData.Gold = GlobalCommon.UserStartupGold;
			user.InventoryData.Diamond = GlobalCommon.UserStartupDiamond;
			user.InventoryData.Mythril = GlobalCommon.UserStartupMythril;
			for (int element = 0; element < GlobalCommon.ElementCount; element++)
			{
				user.InventoryData.SetElementShardCount((GlobalCommon.GemElement)element, GlobalCommon.UserStartupElementShard);
			}
			user.Campaign.Race = GlobalCommon.CampaignRace.Area1;
			user.Campaign.LevelOrder = 1;
			user.EquippedSetIndex = 0;

			// Starting heroes (the data's first, Odin) are of the Original tier, which has no ability slot:
			// a win of Area1-2 raises them (ReportCampaignFightEndHandler, as the client's fight end does).
			// They take the slots the client opens in set 0 for that many heroes: the two front ones, then
			// the back ones.
			int count = 0;
			foreach (HeroOccupation occupation in PlayableOccupations.Take(StartHeroCount))
			{
				UserHeroData hero = NewHero(occupation, HeroTier.Original);
				user.AddHero(hero);
				user.EquipHero(hero, 0, count < 2, count < 2 ? count : count - 2);
				count++;
			}
			return user;
		}

		/// <summary>
		/// A level 1 hero card with every ability slot at level 1 and an id no other card has.
		/// </summary>
		public UserHeroData NewHero(HeroOccupation occupation, HeroTier tier)
		{
			HeroData data = new HeroData { OccupationName = occupation.Name, HeroLevel = 1, Tier = tier };
			foreach (AbilityLevels slot in occupation.AbilitySlots)
			{
				data.AbilityLevels.Add(1);
			}
			UserHeroData hero = new UserHeroData(data, 0);
			hero.HeroId = ++m_LastHeroId;
			return hero;
		}

		/// <summary>
		/// Brings the user's stamina up to now, as the client's UserStaminaManager counts it: below a
		/// full bar a point comes back each time the refill count-down runs out, and the count-down
		/// starts again from StaminaRefillTime; a full bar has none.
		/// </summary>
		public void RefillStamina(UserData user)
		{
			DateTime now = Now();
			DateTime last;
			TimeSpan elapsed = m_StaminaTimes.TryGetValue(user.UserId, out last) ? now - last : TimeSpan.Zero;
			m_StaminaTimes[user.UserId] = now;
			while (user.CurrentStamina < GlobalCommon.UserFullStamina && elapsed >= user.StaminaRefillCountDown)
			{
				elapsed -= user.StaminaRefillCountDown;
				user.CurrentStamina++;
				user.StaminaRefillCountDown = GlobalCommon.StaminaRefillTime;
			}
			user.StaminaRefillCountDown = user.CurrentStamina < GlobalCommon.UserFullStamina ? user.StaminaRefillCountDown - elapsed : TimeSpan.Zero;
		}

		/// <summary>
		/// A hero card reward: a new card of the Common tier when the user has none of the occupation,
		/// holding the cards beyond the first as its experience, else that many cards more for the one
		/// the user has.
		/// </summary>
		public ClientRewardHeroCard HeroCardReward(UserData user, HeroOccupation occupation, int quantity)
		{
			bool isNew = user.GetInventoryHeroCard(occupation.Name) == null;
			UserHeroData hero = NewHero(occupation, HeroTier.Common);
			hero.Experience = isNew ? quantity - 1 : 0;
			return new ClientRewardHeroCard
			{
				HeroData = hero,
				Quantity = quantity,
				IsNew = isNew
			};
		}

		/// <summary>
		/// A copy made through the class's own Serialize and Deserialize.
		/// </summary>
		public static T Copy<T>(T value) where T : IBinarySerializable, new()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			value.Serialize(writer);
			writer.Flush();
			stream.Position = 0;
			T copy = new T();
			copy.Deserialize(new BinaryReader(stream));
			return copy;
		}

		/// <summary>
		/// The file in the folder whose name without extension is the given one, as Unity names
		/// assets; null when there is none.
		/// </summary>
		static string FindFile(string directory, string name)
		{
			if (!Directory.Exists(directory))
			{
				return null;
			}
			return Directory.GetFiles(directory).FirstOrDefault(f =>
				string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase) && !f.EndsWith(".meta"));
		}
	}
}
