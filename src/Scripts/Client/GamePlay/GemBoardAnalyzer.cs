using System;
using System.Collections.Generic;
using System.Linq;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.Gems;
using UnityEngine;
using LinqReplacementMethods = Common.Assets.Scripts.Common.LinqReplacementMethods;

namespace Scripts.Client.GamePlay
{
	public class GemBoardAnalyzer
	{
		public class PotentialGoodSwap : IComparable<GemBoardAnalyzer.PotentialGoodSwap>
		{
			public GlobalCommon.GemElement HeroElement;

			public Pair<GemLocation> Swap;

			public List<GlobalCommon.GemElement> BurstedElements;

			public bool HasBombGem;

			public bool HasColumnRowDestroyer;

			public PotentialGoodSwap()
			{
				this.BurstedElements = new List<GlobalCommon.GemElement>();
			}

			/// <summary>
			/// Ranking order: a bomb swap beats everything, then a row or column destroyer, then a
			/// swap that bursts this swap's HeroElement, then the rest. Equal ranks return 0. The
			/// other side's hero test uses this.HeroElement, so both swaps are assumed to share one
			/// hero element.
			/// </summary>
			public int CompareTo(GemBoardAnalyzer.PotentialGoodSwap other)
			{
				if (this.HasBombGem)
				{
					// A bomb ties only with another bomb, so this never returns -1.
					return (!other.HasBombGem) ? 1 : 0;
				}
				if (this.HasColumnRowDestroyer)
				{
					// A destroyer loses to a bomb, ties with another destroyer and beats a plain
					// swap.
					return (!other.HasBombGem) ? ((!other.HasColumnRowDestroyer) ? 1 : 0) : -1;
				}
				// From here neither side has a bomb or destroyer on this side, so any special gem
				// on the other side wins.
				if (other.HasBombGem || other.HasColumnRowDestroyer)
				{
					return -1;
				}
				if (this.BurstedElements.Contains(this.HeroElement))
				{
					return (!other.BurstedElements.Contains(this.HeroElement)) ? 1 : 0;
				}
				return (!other.BurstedElements.Contains(this.HeroElement)) ? 0 : -1;
			}
		}

		public GemBoardAnalyzer()
		{
		}

		/// <summary>
		/// Returns one merged burst group, or null when nothing bursts. Swapped super gems take
		/// precedence: if any exist, ordinary row and column runs are not looked at during this
		/// call.
		/// </summary>
		public static BurstGroup Analyze(GemBoard gemBoard)
		{
			List<BurstGroup> list = new List<BurstGroup>();
			BurstGroup burstGroup;
			if (GemBoardAnalyzer.FindSuperGemBurstGroup(gemBoard, out burstGroup))
			{
				list.Add(burstGroup);
			}
			else
			{
				list.AddRange(GemBoardAnalyzer.GetRowBurstGroups(gemBoard));
				list.AddRange(GemBoardAnalyzer.GetColumnBurstGroups(gemBoard));
			}
			// Merge may join overlapping row and column runs. Only the first merged group is
			// returned, so the remaining groups wait for a later call.
			List<BurstGroup> source = BurstGroup.Merge(ref list);
			return LinqReplacementMethods.MyFirstOrDefault<BurstGroup>(source, null);
		}

		/// <summary>
		/// Each adjacent pair is tested exactly once, by pairing every cell only with its right and
		/// lower neighbour. GemLocation takes (column, row), so j is X and i is Y. Swaps come back
		/// unsorted; PotentialGoodSwap.CompareTo gives the ranking.
		/// </summary>
		public static List<GemBoardAnalyzer.PotentialGoodSwap> FindAllPossibleSwaps(GemBoard gemBoard, GlobalCommon.GemElement heroElement)
		{
			List<GemBoardAnalyzer.PotentialGoodSwap> list = new List<GemBoardAnalyzer.PotentialGoodSwap>();
			// Overwritten by every IsGoodSwap call, so each stored swap keeps its own list
			// instance.
			List<GlobalCommon.GemElement> list2 = new List<GlobalCommon.GemElement>();
			for (int i = 0; i < gemBoard.Rows; i++)
			{
				for (int j = 0; j < gemBoard.Columns; j++)
				{
					if (j + 1 < gemBoard.Columns)
					{
						bool hasBombGem;
						bool hasColumnRowDestroyer;
						if (GemBoardAnalyzer.IsGoodSwap(gemBoard, new GemLocation(j, i), new GemLocation(j + 1, i), out hasBombGem, out hasColumnRowDestroyer, out list2))
						{
							list.Add(new GemBoardAnalyzer.PotentialGoodSwap{
								HeroElement = heroElement,
								HasBombGem = hasBombGem,
								HasColumnRowDestroyer = hasColumnRowDestroyer,
								Swap = new Pair<GemLocation>(new GemLocation(j, i), new GemLocation(j + 1, i)),
								BurstedElements = list2
							});
						}
					}
					if (i + 1 < gemBoard.Rows)
					{
						bool hasBombGem;
						bool hasColumnRowDestroyer;
						if (GemBoardAnalyzer.IsGoodSwap(gemBoard, new GemLocation(j, i), new GemLocation(j, i + 1), out hasBombGem, out hasColumnRowDestroyer, out list2))
						{
							list.Add(new GemBoardAnalyzer.PotentialGoodSwap{
								HeroElement = heroElement,
								HasBombGem = hasBombGem,
								HasColumnRowDestroyer = hasColumnRowDestroyer,
								Swap = new Pair<GemLocation>(new GemLocation(j, i), new GemLocation(j, i + 1)),
								BurstedElements = list2
							});
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Simulates the swap on copies of the lines it touches; the board itself is never changed.
		/// It stops at the first match it finds. The elements are tried in the order Gold, Wood,
		/// Water, Fire, Earth, so only that first element lands in burstedElements even when a swap
		/// makes two runs.
		/// </summary>
		private static bool IsGoodSwap(GemBoard gemBoard, GemLocation gemLocation1, GemLocation gemLocation2, out bool hasBombGem, out bool hasColumnRowDestroyer, out List<GlobalCommon.GemElement> burstedElements)
		{
			hasBombGem = false;
			hasColumnRowDestroyer = false;
			burstedElements = new List<GlobalCommon.GemElement>();
			// A Void element on either side is treated as a bomb swap and always counts as good,
			// with no match check. Both elements are reported once each.
			if (gemBoard[gemLocation1.X, gemLocation1.Y].Element == GlobalCommon.GemElement.Void || gemBoard[gemLocation2.X, gemLocation2.Y].Element == GlobalCommon.GemElement.Void)
			{
				hasBombGem = true;
				hasColumnRowDestroyer = (gemBoard[gemLocation1.X, gemLocation1.Y] is ColumnDestroyerGem || gemBoard[gemLocation1.X, gemLocation1.Y] is RowDestroyerGem || gemBoard[gemLocation2.X, gemLocation2.Y] is ColumnDestroyerGem || gemBoard[gemLocation2.X, gemLocation2.Y] is RowDestroyerGem);
				burstedElements.Add(gemBoard[gemLocation1.X, gemLocation1.Y].Element);
				burstedElements.Add(gemBoard[gemLocation2.X, gemLocation2.Y].Element);
				burstedElements = burstedElements.Distinct<GlobalCommon.GemElement>().ToList<GlobalCommon.GemElement>();
				return true;
			}
			List<Gem> list;
			List<Gem> list2;
			// Same column, so this is a vertical swap. The first check is the column itself, then
			// the row through each of the two swapped cells.
			if (gemLocation1.X == gemLocation2.X)
			{
				int x = gemLocation1.X;
				int reach = 2;
				list = new List<Gem>();
				list2 = new List<Gem>();
				// The window reaches 2 cells past both swapped cells and is clipped to the board.
				// Example: swapping rows 3 and 4 on a 6-row board scans rows 1..5. A run of 3 that
				// includes a moved gem cannot lie outside this window.
				int num = Mathf.Max(0, Mathf.Min(gemLocation1.Y - reach, gemLocation2.Y - reach));
				int num2 = Mathf.Min(gemBoard.Rows - 1, Mathf.Max(gemLocation1.Y + reach, gemLocation2.Y + reach));
				for (int i = num; i <= num2; i++)
				{
					// The two swapped gems are written crosswise into the copy to mimic the board
					// after the swap.
					if (i == gemLocation1.Y)
					{
						list.Add(gemBoard[x, gemLocation2.Y]);
					}
					else if (i == gemLocation2.Y)
					{
						list.Add(gemBoard[x, gemLocation1.Y]);
					}
					else
					{
						list.Add(gemBoard[x, i]);
					}
				}
				if (LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Gold, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Wood, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Water, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Fire, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Earth, out list2))
				{
					hasColumnRowDestroyer = LinqReplacementMethods.MyAny<Gem>(list2, (Gem g) => g is ColumnDestroyerGem || g is RowDestroyerGem);
					burstedElements.Add(list2.First<Gem>().Element);
					return true;
				}
				// Horizontal window for the perpendicular rows, same reach of 2 either side of
				// column x, clipped to the board.
				int maxValue = Mathf.Max(0, x - reach);
				int num3 = Mathf.Min(gemBoard.Columns - 1, x + reach);
				list.Clear();
				for (int j = maxValue; j <= num3; j++)
				{
					// This is the row of gemLocation1 after the swap: gem 2 sits at column x and
					// the other cells are unchanged.
					if (j == gemLocation1.X)
					{
						list.Add(gemBoard[j, gemLocation2.Y]);
					}
					else
					{
						list.Add(gemBoard[j, gemLocation1.Y]);
					}
				}
				if (LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Gold, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Wood, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Water, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Fire, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Earth, out list2))
				{
					hasColumnRowDestroyer = LinqReplacementMethods.MyAny<Gem>(list2, (Gem g) => g is ColumnDestroyerGem || g is RowDestroyerGem);
					burstedElements.Add(list2.First<Gem>().Element);
					return true;
				}
				list.Clear();
				for (int j = maxValue; j <= num3; j++)
				{
					// This is the row of gemLocation2 after the swap: gem 1 moved into column x.
					if (j == gemLocation2.X)
					{
						list.Add(gemBoard[j, gemLocation1.Y]);
					}
					else
					{
						list.Add(gemBoard[j, gemLocation2.Y]);
					}
				}
				if (LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Gold, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Wood, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Water, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Fire, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Earth, out list2))
				{
					hasColumnRowDestroyer = LinqReplacementMethods.MyAny<Gem>(list2, (Gem g) => g is ColumnDestroyerGem || g is RowDestroyerGem);
					burstedElements.Add(list2.First<Gem>().Element);
					return true;
				}
			}
			else
			{
				// A swap must share either a column or a row. Diagonal or identical-axis-less
				// pairs are rejected here.
				if (gemLocation1.Y != gemLocation2.Y)
				{
					throw new Exception("What?");
				}
				int y = gemLocation1.Y;
				int reach = 2;
				list = new List<Gem>();
				list2 = new List<Gem>();
				// Mirror of the vertical case: this row is scanned 2 cells beyond both swapped
				// columns, then each swapped column within 2 rows of y.
				int num4 = Mathf.Max(0, Mathf.Min(gemLocation1.X - reach, gemLocation2.X - reach));
				int num5 = Mathf.Min(gemBoard.Columns - 1, Mathf.Max(gemLocation1.X + reach, gemLocation2.X + reach));
				for (int k = num4; k <= num5; k++)
				{
					if (k == gemLocation1.X)
					{
						list.Add(gemBoard[gemLocation2.X, y]);
					}
					else if (k == gemLocation2.X)
					{
						list.Add(gemBoard[gemLocation1.X, y]);
					}
					else
					{
						list.Add(gemBoard[k, y]);
					}
				}
				if (LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Gold, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Wood, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Water, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Fire, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Earth, out list2))
				{
					hasColumnRowDestroyer = LinqReplacementMethods.MyAny<Gem>(list2, (Gem g) => g is ColumnDestroyerGem || g is RowDestroyerGem);
					burstedElements.Add(list2.First<Gem>().Element);
					return true;
				}
				int maxValue = Mathf.Max(0, y - reach);
				int num6 = Mathf.Min(gemBoard.Rows - 1, y + reach);
				list.Clear();
				for (int k = maxValue; k <= num6; k++)
				{
					if (k == gemLocation1.Y)
					{
						list.Add(gemBoard[gemLocation2.X, k]);
					}
					else
					{
						list.Add(gemBoard[gemLocation1.X, k]);
					}
				}
				if (LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Gold, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Wood, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Water, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Fire, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Earth, out list2))
				{
					hasColumnRowDestroyer = LinqReplacementMethods.MyAny<Gem>(list2, (Gem g) => g is ColumnDestroyerGem || g is RowDestroyerGem);
					burstedElements.Add(list2.First<Gem>().Element);
					return true;
				}
				list.Clear();
				for (int k = maxValue; k <= num6; k++)
				{
					if (k == gemLocation2.Y)
					{
						list.Add(gemBoard[gemLocation1.X, k]);
					}
					else
					{
						list.Add(gemBoard[gemLocation2.X, k]);
					}
				}
				if (LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Gold, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Wood, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Water, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Fire, out list2) || LinqReplacementMethods.HasConsequtiveItem<Gem>(list, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Earth, out list2))
				{
					hasColumnRowDestroyer = LinqReplacementMethods.MyAny<Gem>(list2, (Gem g) => g is ColumnDestroyerGem || g is RowDestroyerGem);
					burstedElements.Add(list2.First<Gem>().Element);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Collects every super gem flagged Swapped across the whole board into one group. It
		/// returns false with a null group when there are none.
		/// </summary>
		private static bool FindSuperGemBurstGroup(GemBoard gemBoard, out BurstGroup burstGroup)
		{
			List<Gem> list = LinqReplacementMethods.MyToList<Gem>(LinqReplacementMethods.MyWhere<Gem>(gemBoard.Gems, (Gem g) => g is SuperGem && (g as SuperGem).Swapped));
			if (list.Count > 0)
			{
				burstGroup = new BurstGroup();
				burstGroup.AddGems(list);
				return true;
			}
			burstGroup = null;
			return false;
		}

		/// <summary>
		/// Scans each row left to right for runs of 3 or more gems of equal element. A null cell
		/// both ends a run and is skipped.
		/// </summary>
		public static List<BurstGroup> GetRowBurstGroups(GemBoard gemBoard)
		{
			List<BurstGroup> list = new List<BurstGroup>();
			for (int i = 0; i < gemBoard.Rows; i++)
			{
				int num = 0;
				while (true)
				{
					// num2 is the first cell after the current run. On a null it simply advances
					// one cell.
					int num2 = num + 1;
					if (gemBoard[num, i] == null)
					{
						num = num2;
					}
					else
					{
						GlobalCommon.GemElement element = gemBoard[num, i].Element;
						int num3 = 1;
						while (num2 < gemBoard.Columns && !(gemBoard[num2, i] == null) && gemBoard[num2, i].Element == element)
						{
							num2++;
							num3++;
						}
						if (num3 >= 3)
						{
							BurstGroup burstGroup = new BurstGroup();
							List<Gem> list2 = new List<Gem>();
							// The group holds exactly the cells from num to num2-1.
							for (int j = num; j < num2; j++)
							{
								list2.Add(gemBoard[j, i]);
							}
							burstGroup.AddGems(list2);
							list.Add(burstGroup);
						}
						// Resuming at the run's end means cells are never counted in two runs
						// along the same row.
						num = num2;
					}
					// Stop once fewer than 3 cells remain. Example: with 8 columns, a start past
					// index 5 cannot fit a run of 3.
					if (num > gemBoard.Columns - 3)
					{
						break;
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Column counterpart of GetRowBurstGroups, walking rows top to bottom within each column.
		/// The same null and stop rules apply.
		/// </summary>
		public static List<BurstGroup> GetColumnBurstGroups(GemBoard gemBoard)
		{
			List<BurstGroup> list = new List<BurstGroup>();
			for (int i = 0; i < gemBoard.Columns; i++)
			{
				int num = 0;
				while (true)
				{
					int num2 = num + 1;
					if (gemBoard[i, num] == null)
					{
						num = num2;
					}
					else
					{
						GlobalCommon.GemElement element = gemBoard[i, num].Element;
						int num3 = 1;
						while (num2 < gemBoard.Rows && !(gemBoard[i, num2] == null) && gemBoard[i, num2].Element == element)
						{
							num2++;
							num3++;
						}
						if (num3 >= 3)
						{
							BurstGroup burstGroup = new BurstGroup();
							List<Gem> list2 = new List<Gem>();
							for (int j = num; j < num2; j++)
							{
								list2.Add(gemBoard[i, j]);
							}
							burstGroup.AddGems(list2);
							list.Add(burstGroup);
						}
						num = num2;
					}
					if (num > gemBoard.Rows - 3)
					{
						break;
					}
				}
			}
			return list;
		}
	}
}
