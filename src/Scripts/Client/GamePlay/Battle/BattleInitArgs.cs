/*
 * Plain data describing the units that open a battle: a campaign level id plus four lists, the
 * front and back rows for each side. Helper methods append one unit entry to a chosen row. The
 * two-argument overloads leave Abilities null, while the five-argument overloads fill all three
 * ability config names. Entries keep the order in which they were added, and nothing checks for
 * duplicates or row size.
 */
using System.Collections.Generic;

namespace Scripts.Client.GamePlay.Battle
{
	public class BattleInitArgs
	{
		public int CampaignLevelId;
		/// <summary>
		/// Each row list holds entries in the order added; that order becomes the unit's index
		/// within its row.
		/// </summary>
		public List<BattleUnitInitArgs> MyFrontRow = new List<BattleUnitInitArgs>();
		public List<BattleUnitInitArgs> MyBackRow = new List<BattleUnitInitArgs>();
		public List<BattleUnitInitArgs> EnemyFrontRow = new List<BattleUnitInitArgs>();
		public List<BattleUnitInitArgs> EnemyBackRow = new List<BattleUnitInitArgs>();

		/// <summary>
		/// One unit to spawn: its type name, its level and optional ability config names. Abilities
		/// is null when the short overloads are used.
		/// </summary>
		public class BattleUnitInitArgs
		{
			public string TypeName;
			public int Level;
			public BattleUnitAbilitiesInitArgs Abilities;
		}

		/// <summary>
		/// Config names for the normal, power and super abilities, set together by the
		/// five-argument overloads.
		/// </summary>
		public class BattleUnitAbilitiesInitArgs
		{
			public string NormalAbilityConfigName;
			public string PowerAbilityConfigName;
			public string SuperAbilityConfigName;
		}

		/// <summary>
		/// Appends an entry to the player's front row with Abilities left null.
		/// </summary>
		public void AddMyFrontRowBattleUnit(string battleUnitTypeName, int level)
		{
			MyFrontRow.Add(new BattleUnitInitArgs {TypeName = battleUnitTypeName, Level = level, Abilities = null});
		}

		/// <summary>
		/// Appends an entry to the player's front row with all three ability config names stored as
		/// given, without validation.
		/// </summary>
		public void AddMyFrontRowBattleUnit(string battleUnitTypeName, int level, string normalAbility, string powerAbility, string superAbility)
		{
			var abilitiesInitArgs = new BattleUnitAbilitiesInitArgs
			{
				NormalAbilityConfigName = normalAbility,
				PowerAbilityConfigName = powerAbility,
				SuperAbilityConfigName = superAbility
			};
			MyFrontRow.Add(new BattleUnitInitArgs {TypeName = battleUnitTypeName, Level = level, Abilities = abilitiesInitArgs});
		}

		public void AddMyBackRowBattleUnit(string battleUnitTypeName, int level)
		{
			MyBackRow.Add(new BattleUnitInitArgs {TypeName = battleUnitTypeName, Level = level, Abilities = null});
		}

		public void AddMyBackRowBattleUnit(string battleUnitTypeName, int level, string normalAbility, string powerAbility, string superAbility)
		{
			var abilitiesInitArgs = new BattleUnitAbilitiesInitArgs
			{
				NormalAbilityConfigName = normalAbility,
				PowerAbilityConfigName = powerAbility,
				SuperAbilityConfigName = superAbility
			};
			MyBackRow.Add(new BattleUnitInitArgs {TypeName = battleUnitTypeName, Level = level, Abilities = abilitiesInitArgs});
		}

		/// <summary>
		/// The enemy overloads mirror the player ones and differ only in the target list.
		/// </summary>
		public void AddEnemyFrontRowBattleUnit(string battleUnitTypeName, int level)
		{
			EnemyFrontRow.Add(new BattleUnitInitArgs {TypeName = battleUnitTypeName, Level = level, Abilities = null});
		}

		public void AddEnemyFrontRowBattleUnit(string battleUnitTypeName, int level, string normalAbility, string powerAbility, string superAbility)
		{
			var abilitiesInitArgs = new BattleUnitAbilitiesInitArgs
			{
				NormalAbilityConfigName = normalAbility,
				PowerAbilityConfigName = powerAbility,
				SuperAbilityConfigName = superAbility
			};
			EnemyFrontRow.Add(new BattleUnitInitArgs {TypeName = battleUnitTypeName, Level = level, Abilities = abilitiesInitArgs});
		}

		public void AddEnemyBackRowBattleUnit(string battleUnitTypeName, int level)
		{
			EnemyBackRow.Add(new BattleUnitInitArgs {TypeName = battleUnitTypeName, Level = level, Abilities = null});
		}

		public void AddEnemyBackRowBattleUnit(string battleUnitTypeName, int level, string normalAbility, string powerAbility, string superAbility)
		{
			var abilitiesInitArgs = new BattleUnitAbilitiesInitArgs
			{
				NormalAbilityConfigName = normalAbility,
				PowerAbilityConfigName = powerAbility,
				SuperAbilityConfigName = superAbility
			};
			EnemyBackRow.Add(new BattleUnitInitArgs {TypeName = battleUnitTypeName, Level = level, Abilities = abilitiesInitArgs});
		}
	}
}
