/*
 * Keeps one side's two rows of battle positions and answers questions about the units placed in
 * them: listing, membership, row index, the unit directly behind or in front, the preferred attack
 * target and the most damaged unit. Every query reads units through each position's TheUnit, so
 * empty positions are skipped wherever that field is null-checked. CreateJumpInAction builds a
 * graph of pending actions in which every occupied back-row position jumps in only after all
 * occupied front-row positions have finished. FindUnitBehind and FindUnitInFrontOf pair columns
 * across rows by list index, with fixed cases for rows of different length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Assets.Scripts.Common;
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;

namespace Scripts.Client.GamePlay.Battle.BattleFormation
{
	public class BattleFormation : MonoBehaviour
	{
		/// <summary>
		/// List order is significant: FindUnitPosition returns indexes into these lists, and
		/// FindUnitBehind and FindUnitInFrontOf pair columns by index.
		/// </summary>
		public List<BattlePosition> FrontRow = new List<BattlePosition>();
		public List<BattlePosition> BackRow = new List<BattlePosition>();

		/// <summary>
		/// Draws the same editor icon at every position of both rows, so the layout can be seen
		/// while the object is selected.
		/// </summary>
		private void OnDrawGizmosSelected()
		{
			foreach (var each in FrontRow)
			{
				Gizmos.DrawIcon(each.transform.position, "WarriorDefault", true);
			}
			foreach (var each in BackRow)
			{
				Gizmos.DrawIcon(each.transform.position, "WarriorDefault", true);
			}
		}

		// Update is called once per frame
		void Update()
		{

		}

		/// <summary>
		/// Returns an empty action that completes once every occupied back-row position has jumped
		/// in. Each back-row jump waits on result, and result waits on every front-row jump, so the
		/// rows animate one after the other. needToWait, when given, gates only the front-row
		/// jumps. Creating each position's action also moves its unit to the prepare offset at
		/// once.
		/// </summary>
		public PendingAction CreateJumpInAction(PendingAction needToWait = null)
		{
			var result = PendingAction.CreateEmpty(null);
			var backRowAllDone = PendingAction.CreateEmpty(null);
			foreach (var each in FrontRow)
			{
				if (each.TheUnit == null)
				{
					continue;
				}
				var eachBattlePositionAction = each.CreateJumpInAction();
				if (needToWait != null)
				{
					eachBattlePositionAction.WaitFor(needToWait);
				}
				result.WaitFor(eachBattlePositionAction);
			}
			// With no back positions, or none occupied, the returned action waits on the front-row
			// aggregate so callers still get a single completion point. For example, with 3 front
			// units and 0 back units, backRowAllDone waits on result, and result waits on the 3
			// jumps.
			if (BackRow.Count == 0 || BackRow.Sum(p => p.TheUnit == null ? 0 : 1) == 0)
			{
				backRowAllDone.WaitFor(result);
			}
			else
			{
				foreach (var each in BackRow)
				{
					if (each.TheUnit == null)
					{
						continue;
					}
					var eachBattlePositionAction = each.CreateJumpInAction();
					eachBattlePositionAction.WaitFor(result);
					backRowAllDone.WaitFor(eachBattlePositionAction);
				}
			}
			return backRowAllDone;
		}

		/// <summary>
		/// Lazily yields every position, empty ones included.
		/// </summary>
		public IEnumerable<BattlePosition> GetBattlePositionsInFrontRow()
		{
			foreach (var each in FrontRow)
			{
				yield return each;
			}
		}

		public IEnumerable<BattlePosition> GetBattlePositionsInBackRow()
		{
			foreach (var each in BackRow)
			{
				yield return each;
			}
		}

		/// <summary>
		/// Skips empty positions but does not check Alive, so dead units are still yielded.
		/// </summary>
		public IEnumerable<BattleUnit> GetBattleUnitsInFrontRow()
		{
			foreach (var each in FrontRow)
			{
				if (each.TheUnit == null)
				{
					continue;
				}
				yield return each.TheUnit;
			}
		}

		public IEnumerable<BattleUnit> GetBattleUnitsInBackRow()
		{
			foreach (var each in BackRow)
			{
				if (each.TheUnit == null)
				{
					continue;
				}
				yield return each.TheUnit;
			}
		}

		/// <summary>
		/// Yields front-row units first, then back-row units, skipping empty positions.
		/// </summary>
		public IEnumerable<BattleUnit> GetBattleUnits()
		{
			foreach (var each in FrontRow)
			{
				if (each.TheUnit == null)
				{
					continue;
				}
				yield return each.TheUnit;
			}
			foreach (var each in BackRow)
			{
				if (each.TheUnit == null)
				{
					continue;
				}
				yield return each.TheUnit;
			}
		}

		/// <summary>
		/// Target priority: the first alive front-row unit with a Taunt passive ability, then the
		/// first alive front-row unit carrying a TauntBuff, then the first alive front-row unit,
		/// then the first alive back-row unit, else null. The ability check compares the exact
		/// type, so a subclass of Taunt does not match. Taunt is never looked for in the back row.
		/// </summary>
		public BattleUnit GetFirstValidUnit()
		{
			var tauntUnit = FrontRow.MyFirstOrDefault(p => p.TheUnit != null && p.TheUnit.Alive && p.TheUnit.Abilities.OfType<PassiveAbility>().MyAny(pa => pa.GetType() == typeof (Taunt)));
			if (tauntUnit != null)
			{
				return tauntUnit.TheUnit;
			}
			var tauntBuffUnit = FrontRow.MyFirstOrDefault(p => p.TheUnit != null && p.TheUnit.Alive && p.TheUnit.GetAllBuffs().Any(b => b is TauntBuff));
			if (tauntBuffUnit != null)
			{
				return tauntBuffUnit.TheUnit;
			}
			// Checking with MyAny before calling MyFirst with the same predicate means MyFirst is
			// only reached when a match exists.
			if (FrontRow.MyAny(p => p.TheUnit != null && p.TheUnit.Alive))
			{
				return FrontRow.MyFirst(p => p.TheUnit != null && p.TheUnit.Alive).TheUnit;
			}
			if (BackRow.MyAny(p => p.TheUnit != null && p.TheUnit.Alive))
			{
				return BackRow.MyFirst(p => p.TheUnit != null && p.TheUnit.Alive).TheUnit;
			}
			return null;
		}

		/// <summary>
		/// Compares by reference. A null argument matches any empty position.
		/// </summary>
		public bool HasUnit(BattleUnit unit)
		{
			if (FrontRow.MyAny(p => p.TheUnit == unit))
			{
				return true;
			}
			if (BackRow.MyAny(p => p.TheUnit == unit))
			{
				return true;
			}
			return false;
		}

		public bool IsInBackRow(BattleUnit unit)
		{
			if (BackRow.MyAny(p => p.TheUnit == unit))
			{
				return true;
			}
			return false;
		}

		public bool IsInFrontRow(BattleUnit unit)
		{
			if (FrontRow.MyAny(p => p.TheUnit == unit))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 返回英雄的站位:0,1,2
		/// </summary>
		/// <param name="unit"></param>
		/// <returns></returns>
		public int FindUnitPosition(BattleUnit unit)
		{
			// The index is relative to whichever row holds the unit, so a front-row result and a
			// back-row result cannot be told apart. The method returns -1 when the unit is in
			// neither row.
			if (FrontRow.MyAny(p => p.TheUnit == unit))
			{
				return FrontRow.FindIndex(p => p.TheUnit == unit);
			}
			if (BackRow.MyAny(p => p.TheUnit == unit))
			{
				return BackRow.FindIndex(p => p.TheUnit == unit);
			}
			return -1;
		}
		/// <summary>
		/// Throws if the unit is not in the formation and returns null for back-row units. With
		/// equal row lengths the unit in the same column is returned. Otherwise only these shapes
		/// resolve: 1 front with 1 back gives back[0], 1 front with 3 back gives back[1], and 3
		/// front with 1 back gives back[0] for front index 1. Every other shape returns null. For
		/// example, with 3 front and 1 back, front index 2 gives null.
		/// </summary>
		public BattleUnit FindUnitBehind(BattleUnit unit)
		{
			if (HasUnit(unit) == false)
			{
				throw new Exception("The unit is not in the battle formation!");
			}
			if (IsInBackRow(unit))
			{
				return null;
			}
			// The checks above place the unit in the front row, so the loop below sets this index.
			int frontRowIndex = 0;
			for (int i = 0; i < FrontRow.Count; ++i)
			{
				if (FrontRow[i].TheUnit == unit)
				{
					frontRowIndex = i;
					break;
				}
			}
			if (BackRow.Count != FrontRow.Count)
			{
				if (FrontRow.Count == 1)
				{
					if (BackRow.Count == 1)
					{
						return BackRow[0].TheUnit;
					}
					else if (BackRow.Count == 3)
					{
						return BackRow[1].TheUnit;
					}
				}
				else if (FrontRow.Count == 2)
				{
					if (BackRow.Count == 2)
					{
						return BackRow[frontRowIndex].TheUnit;
					}
				}
				else if (FrontRow.Count == 3)
				{
					if (BackRow.Count == 1 && frontRowIndex == 1)
					{
						return BackRow[0].TheUnit;
					}
					else if (BackRow.Count == 3)
					{
					}
				}
			}
			else
			{
				// Same column. Front index 1 gives BackRow[1].TheUnit, which is null if that
				// position is empty.
				return BackRow[frontRowIndex].TheUnit;
			}
			return null;
		}

		/// <summary>
		/// Mirror of FindUnitBehind: throws if the unit is absent and returns null for front-row
		/// units. Otherwise it maps the back-row index onto the front row.
		/// </summary>
		public BattleUnit FindUnitInFrontOf(BattleUnit unit)
		{
			if (HasUnit(unit) == false)
			{
				throw new Exception("The unit is not in the battle formation!");
			}
			if (IsInFrontRow(unit))
			{
				return null;
			}
			int backRowIndex = 0;
			for (int i = 0; i < BackRow.Count; ++i)
			{
				if (BackRow[i].TheUnit == unit)
				{
					backRowIndex = i;
					break;
				}
			}
			// For example, with 3 back and 1 front, back index 1 gives FrontRow[0], while back
			// indexes 0 and 2 fall through to null.
			if (FrontRow.Count != BackRow.Count)
			{
				if (BackRow.Count == 1)
				{
					if (FrontRow.Count == 1)
					{
						return FrontRow[0].TheUnit;
					}
					else if (FrontRow.Count == 3)
					{
						return FrontRow[1].TheUnit;
					}
				}
				else if (BackRow.Count == 2)
				{
					if (FrontRow.Count == 2)
					{
						return FrontRow[backRowIndex].TheUnit;
					}
				}
				else if (BackRow.Count == 3)
				{
					if (FrontRow.Count == 1 && backRowIndex == 1)
					{
						return FrontRow[0].TheUnit;
					}
					else if (FrontRow.Count == 3)
					{
					}
				}
			}
			else
			{
				return FrontRow[backRowIndex].TheUnit;
			}
			return null;
		}

		/// <summary>
		/// Collects alive units from both rows and sorts them by missing health (FinalHealth -
		/// CurrentHealth), largest first. For A at 60/100 (missing 40) and B at 70/80 (missing 10),
		/// comparing (A, B) gives 10 - 40 = -30, so A comes first. List.Sort is unstable, so the
		/// order of tied units is unspecified. Returns null when no unit is alive.
		/// </summary>
		public BattleUnit GetMostDamagedUnit()
		{
			var units = new List<BattleUnit>();
			units.AddRange(FrontRow.MyWhere(p => p.TheUnit != null && p.TheUnit.Alive).MySelect(p => p.TheUnit));
			units.AddRange(BackRow.MyWhere(p => p.TheUnit != null && p.TheUnit.Alive).MySelect(p => p.TheUnit));
			if (units.Count == 0)
			{
				return null;
			}
			units.Sort((u1, u2) => u2.FinalHealth - u2.CurrentHealth - (u1.FinalHealth - u1.CurrentHealth));
			return units.MyFirst();
		}
	}
}
