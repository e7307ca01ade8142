// Server stand-in (replaces the game server's database): one UserData per user in memory, and the server's own data read from src.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Assets.Scripts.Common;
using Scripts.Client.GamePlay.Hero;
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
		/// The day of each user's last login.
		/// </summary>
		public readonly Dictionary<long, DateTime> LastLoginDays = new Dictionary<long, DateTime>();
		public Func<DateTime> Today = () => DateTime.Today;

		/// <summary>
		/// Reads src/Resources/ClientVersion (major, minor, build, one a line) and, when there,
		/// src/Bundles/ConfigFiles/HeroFactory.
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

			// Starting heroes are of the Original tier, which the first Area1 levels raise. They take the
			// slots the client opens in set 0 for that many heroes: the two front ones, then the back ones.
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
