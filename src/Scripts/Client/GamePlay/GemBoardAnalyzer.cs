/*
 * Finds which gems on a board should burst and which adjacent swaps would cause a burst. Analyze
 * is the entry point for bursts: any swapped SuperGem takes over the whole result, and otherwise
 * row and column runs of three or more equal elements are collected and passed through
 * BurstGroup.Merge. FindAllPossibleSwaps visits every adjacent pair once and asks IsGoodSwap to
 * test the board as it would look after the swap, without changing the board. The
 * PotentialGoodSwap records it returns can be ranked through CompareTo. No state is kept between
 * calls; every method is static except the comparer.
 */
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
		/// <summary>
		/// One candidate swap, with the two cells in Swap and the outcome flags that IsGoodSwap set
		/// for it.
		/// </summary>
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
			/// Ranks a swap in four tiers, highest first: HasBombGem, then HasColumnRowDestroyer,
			/// then bursting this.HeroElement, then the rest. It returns 1 when this swap is in a
			/// higher tier, -1 when lower and 0 when equal. For example, a destroyer swap compared
			/// with a bomb swap gives -1, and compared with a plain swap gives 1.
			/// </summary>
			public int CompareTo(GemBoardAnalyzer.PotentialGoodSwap other)
			{
				if (this.HasBombGem)
				{
					return (!other.HasBombGem) ? 1 : 0;
				}
				if (this.HasColumnRowDestroyer)
				{
					return (!other.HasBombGem) ? ((!other.HasColumnRowDestroyer) ? 1 : 0) : -1;
				}
				if (other.HasBombGem || other.HasColumnRowDestroyer)
				{
					return -1;
				}
				// Both sides are tested against this.HeroElement, so only the left-hand record's
				// hero element counts.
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
		/// Returns null when neither a swapped SuperGem nor any run of three is found, because the
		/// merged list is then empty.
		/// </summary>
		public static BurstGroup Analyze(GemBoard gemBoard)
		{
			List<BurstGroup> burstGroups = new List<BurstGroup>();
			BurstGroup burstGroup;
			// A swapped SuperGem suppresses the row and column scan completely, so ordinary runs
			// on the same board are not reported in that pass.
			if (GemBoardAnalyzer.FindSuperGemBurstGroup(gemBoard, out burstGroup))
			{
				burstGroups.Add(burstGroup);
			}
			else
			{
				burstGroups.AddRange(GemBoardAnalyzer.GetRowBurstGroups(gemBoard));
				burstGroups.AddRange(GemBoardAnalyzer.GetColumnBurstGroups(gemBoard));
			}
			return LinqReplacementMethods.MyFirstOrDefault<BurstGroup>(BurstGroup.Merge(ref burstGroups), null);
		}

		/// <summary>
		/// Each cell is paired only with its right and lower neighbours, so every adjacent pair is
		/// tested exactly once. On a 3x3 board that gives 6 horizontal and 6 vertical candidates.
		/// GemLocation takes column first, then row.
		/// </summary>
		public static List<GemBoardAnalyzer.PotentialGoodSwap> FindAllPossibleSwaps(GemBoard gemBoard, GlobalCommon.GemElement heroElement)
		{
			List<GemBoardAnalyzer.PotentialGoodSwap> swaps = new List<GemBoardAnalyzer.PotentialGoodSwap>();
			List<GlobalCommon.GemElement> burstedElements = new List<GlobalCommon.GemElement>();
			for (int i = 0; i < gemBoard.Rows; i++)
			{
				for (int j = 0; j < gemBoard.Columns; j++)
				{
					// The last column has no right neighbour. Each successful IsGoodSwap call
					// gives its record a newly created list, so the shared burstedElements
					// variable never makes two records share one list.
					if (j + 1 < gemBoard.Columns)
					{
						bool hasBombGem;
						bool hasColumnRowDestroyer;
						if (GemBoardAnalyzer.IsGoodSwap(gemBoard, new GemLocation(j, i), new GemLocation(j + 1, i), out hasBombGem, out hasColumnRowDestroyer, out burstedElements))
						{
							swaps.Add(new GemBoardAnalyzer.PotentialGoodSwap{
								HeroElement = heroElement,
								HasBombGem = hasBombGem,
								HasColumnRowDestroyer = hasColumnRowDestroyer,
								Swap = new Pair<GemLocation>(new GemLocation(j, i), new GemLocation(j + 1, i)),
								BurstedElements = burstedElements
							});
						}
					}
					// The last row has no lower neighbour.
					if (i + 1 < gemBoard.Rows)
					{
						bool hasBombGem;
						bool hasColumnRowDestroyer;
						if (GemBoardAnalyzer.IsGoodSwap(gemBoard, new GemLocation(j, i), new GemLocation(j, i + 1), out hasBombGem, out hasColumnRowDestroyer, out burstedElements))
						{
							swaps.Add(new GemBoardAnalyzer.PotentialGoodSwap{
								HeroElement = heroElement,
								HasBombGem = hasBombGem,
								HasColumnRowDestroyer = hasColumnRowDestroyer,
								Swap = new Pair<GemLocation>(new GemLocation(j, i), new GemLocation(j, i + 1)),
								BurstedElements = burstedElements
							});
						}
					}
				}
			}
			return swaps;
		}

		/// <summary>
		/// Simulates swapping two adjacent cells and reports whether any line through them would
		/// then burst. The board is only read: the swapped gems are substituted while each line is
		/// copied into lineGems. Success fills burstedElements and the flags, and it returns at the
		/// first line that matches.
		/// </summary>
		private static bool IsGoodSwap(GemBoard gemBoard, GemLocation gemLocation1, GemLocation gemLocation2, out bool hasBombGem, out bool hasColumnRowDestroyer, out List<GlobalCommon.GemElement> burstedElements)
		{
			hasBombGem = false;
			hasColumnRowDestroyer = false;
			burstedElements = new List<GlobalCommon.GemElement>();
			// If either cell holds a Void-element gem, the swap counts as good without a line
			// check. HasBombGem is set, and both cells' elements, without duplicates, are reported
			// as burst.
			if (gemBoard[gemLocation1.X, gemLocation1.Y].Element == GlobalCommon.GemElement.Void || gemBoard[gemLocation2.X, gemLocation2.Y].Element == GlobalCommon.GemElement.Void)
			{
				hasBombGem = true;
				hasColumnRowDestroyer = (gemBoard[gemLocation1.X, gemLocation1.Y] is ColumnDestroyerGem || gemBoard[gemLocation1.X, gemLocation1.Y] is RowDestroyerGem || gemBoard[gemLocation2.X, gemLocation2.Y] is ColumnDestroyerGem || gemBoard[gemLocation2.X, gemLocation2.Y] is RowDestroyerGem);
				burstedElements.Add(gemBoard[gemLocation1.X, gemLocation1.Y].Element);
				burstedElements.Add(gemBoard[gemLocation2.X, gemLocation2.Y].Element);
				burstedElements = burstedElements.Distinct<GlobalCommon.GemElement>().ToList<GlobalCommon.GemElement>();
				return true;
			}
			List<Gem> lineGems;
			List<Gem> matchedGems;
			// Equal X means a vertical swap. The gems are checked along their shared column first,
			// then along the row of each cell.
			if (gemLocation1.X == gemLocation2.X)
			{
				int x = gemLocation1.X;
				int reach = 2;
				lineGems = new List<Gem>();
				matchedGems = new List<Gem>();
				// The column window runs from two cells before the upper cell to two cells after
				// the lower one, clamped to the board. For cells at rows 4 and 5 on an 8-row board
				// it covers rows 2 to 7, which is six gems.
				int firstRow = Mathf.Max(0, Mathf.Min(gemLocation1.Y - reach, gemLocation2.Y - reach));
				int lastRow = Mathf.Min(gemBoard.Rows - 1, Mathf.Max(gemLocation1.Y + reach, gemLocation2.Y + reach));
				for (int i = firstRow; i <= lastRow; i++)
				{
					// The two positions are filled with each other's gems, so the list shows the
					// column after the swap.
					if (i == gemLocation1.Y)
					{
						lineGems.Add(gemBoard[x, gemLocation2.Y]);
					}
					else if (i == gemLocation2.Y)
					{
						lineGems.Add(gemBoard[x, gemLocation1.Y]);
					}
					else
					{
						lineGems.Add(gemBoard[x, i]);
					}
				}
				// The five elements are tried in the order Gold, Wood, Water, Fire, Earth with
				// HasConsequtiveItem at count 3. The || stops at the first success, so matchedGems
				// comes from that call, and its first gem's element is the one recorded.
				if (LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Gold, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Wood, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Water, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Fire, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Earth, out matchedGems))
				{
					hasColumnRowDestroyer = LinqReplacementMethods.MyAny<Gem>(matchedGems, (Gem g) => g is ColumnDestroyerGem || g is RowDestroyerGem);
					burstedElements.Add(matchedGems.First<Gem>().Element);
					return true;
				}
				// The cross-row window spans x-2 to x+2, clamped to the board. Both row checks
				// below reuse it.
				int firstColumn = Mathf.Max(0, x - reach);
				int lastColumn = Mathf.Min(gemBoard.Columns - 1, x + reach);
				lineGems.Clear();
				// This is the row of the first cell after the swap: at column x it holds the gem
				// that came from the second cell.
				for (int j = firstColumn; j <= lastColumn; j++)
				{
					if (j == gemLocation1.X)
					{
						lineGems.Add(gemBoard[j, gemLocation2.Y]);
					}
					else
					{
						lineGems.Add(gemBoard[j, gemLocation1.Y]);
					}
				}
				if (LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Gold, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Wood, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Water, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Fire, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Earth, out matchedGems))
				{
					hasColumnRowDestroyer = LinqReplacementMethods.MyAny<Gem>(matchedGems, (Gem g) => g is ColumnDestroyerGem || g is RowDestroyerGem);
					burstedElements.Add(matchedGems.First<Gem>().Element);
					return true;
				}
				lineGems.Clear();
				// This is the same check for the second cell's row, which now holds the first
				// cell's gem at column x.
				for (int j = firstColumn; j <= lastColumn; j++)
				{
					if (j == gemLocation2.X)
					{
						lineGems.Add(gemBoard[j, gemLocation1.Y]);
					}
					else
					{
						lineGems.Add(gemBoard[j, gemLocation2.Y]);
					}
				}
				if (LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Gold, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Wood, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Water, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Fire, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Earth, out matchedGems))
				{
					hasColumnRowDestroyer = LinqReplacementMethods.MyAny<Gem>(matchedGems, (Gem g) => g is ColumnDestroyerGem || g is RowDestroyerGem);
					burstedElements.Add(matchedGems.First<Gem>().Element);
					return true;
				}
			}
			else
			{
				// Cells that share neither X nor Y throw an exception. Callers pass only
				// horizontal or vertical neighbours.
				if (gemLocation1.Y != gemLocation2.Y)
				{
					throw new Exception("What?");
				}
				int y = gemLocation1.Y;
				int reach = 2;
				lineGems = new List<Gem>();
				matchedGems = new List<Gem>();
				// This mirrors the vertical case with the axes exchanged. The window spans two
				// columns on each side of the pair, clamped to the board.
				int firstColumn = Mathf.Max(0, Mathf.Min(gemLocation1.X - reach, gemLocation2.X - reach));
				int lastColumn = Mathf.Min(gemBoard.Columns - 1, Mathf.Max(gemLocation1.X + reach, gemLocation2.X + reach));
				for (int k = firstColumn; k <= lastColumn; k++)
				{
					if (k == gemLocation1.X)
					{
						lineGems.Add(gemBoard[gemLocation2.X, y]);
					}
					else if (k == gemLocation2.X)
					{
						lineGems.Add(gemBoard[gemLocation1.X, y]);
					}
					else
					{
						lineGems.Add(gemBoard[k, y]);
					}
				}
				if (LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Gold, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Wood, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Water, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Fire, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Earth, out matchedGems))
				{
					hasColumnRowDestroyer = LinqReplacementMethods.MyAny<Gem>(matchedGems, (Gem g) => g is ColumnDestroyerGem || g is RowDestroyerGem);
					burstedElements.Add(matchedGems.First<Gem>().Element);
					return true;
				}
				// These two checks cover the column through each swapped cell, rows y-2 to y+2,
				// with the swapped gem put in at row y.
				int firstRow = Mathf.Max(0, y - reach);
				int lastRow = Mathf.Min(gemBoard.Rows - 1, y + reach);
				lineGems.Clear();
				for (int k = firstRow; k <= lastRow; k++)
				{
					if (k == gemLocation1.Y)
					{
						lineGems.Add(gemBoard[gemLocation2.X, k]);
					}
					else
					{
						lineGems.Add(gemBoard[gemLocation1.X, k]);
					}
				}
				if (LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Gold, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Wood, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Water, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Fire, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Earth, out matchedGems))
				{
					hasColumnRowDestroyer = LinqReplacementMethods.MyAny<Gem>(matchedGems, (Gem g) => g is ColumnDestroyerGem || g is RowDestroyerGem);
					burstedElements.Add(matchedGems.First<Gem>().Element);
					return true;
				}
				lineGems.Clear();
				for (int k = firstRow; k <= lastRow; k++)
				{
					if (k == gemLocation2.Y)
					{
						lineGems.Add(gemBoard[gemLocation1.X, k]);
					}
					else
					{
						lineGems.Add(gemBoard[gemLocation2.X, k]);
					}
				}
				if (LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Gold, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Wood, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Water, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Fire, out matchedGems) || LinqReplacementMethods.HasConsequtiveItem<Gem>(lineGems, 3, (Gem gem) => gem.Element == GlobalCommon.GemElement.Earth, out matchedGems))
				{
					hasColumnRowDestroyer = LinqReplacementMethods.MyAny<Gem>(matchedGems, (Gem g) => g is ColumnDestroyerGem || g is RowDestroyerGem);
					burstedElements.Add(matchedGems.First<Gem>().Element);
					return true;
				}
			}
			// Reached only when none of the three lines matched. HasBombGem and
			// HasColumnRowDestroyer stay false and burstedElements stays empty.
			return false;
		}

		/// <summary>
		/// Collects every gem that is a SuperGem with Swapped set into one group. When there are
		/// none, it returns false with burstGroup left null.
		/// </summary>
		private static bool FindSuperGemBurstGroup(GemBoard gemBoard, out BurstGroup burstGroup)
		{
			List<Gem> swappedSuperGems = LinqReplacementMethods.MyToList<Gem>(LinqReplacementMethods.MyWhere<Gem>(gemBoard.Gems, (Gem g) => g is SuperGem && (g as SuperGem).Swapped));
			if (swappedSuperGems.Count > 0)
			{
				burstGroup = new BurstGroup();
				burstGroup.AddGems(swappedSuperGems);
				return true;
			}
			burstGroup = null;
			return false;
		}

		/// <summary>
		/// Scans each row from left to right in runs of equal elements and adds one BurstGroup for
		/// every run of three or more. A null cell ends a run and is skipped.
		/// </summary>
		public static List<BurstGroup> GetRowBurstGroups(GemBoard gemBoard)
		{
			List<BurstGroup> burstGroups = new List<BurstGroup>();
			for (int i = 0; i < gemBoard.Rows; i++)
			{
				int runStart = 0;
				while (true)
				{
					// runEnd is the first cell after the current run. On a null it simply advances
					// one cell.
					int runEnd = runStart + 1;
					if (gemBoard[runStart, i] == null)
					{
						runStart = runEnd;
					}
					else
					{
						GlobalCommon.GemElement element = gemBoard[runStart, i].Element;
						int runLength = 1;
						// The run extends while the next cell exists, is not null and has the same
						// element as the cell at runStart.
						while (runEnd < gemBoard.Columns && !(gemBoard[runEnd, i] == null) && gemBoard[runEnd, i].Element == element)
						{
							runEnd++;
							runLength++;
						}
						if (runLength >= 3)
						{
							BurstGroup burstGroup = new BurstGroup();
							List<Gem> runGems = new List<Gem>();
							// The group holds exactly the cells from runStart to runEnd-1.
							for (int j = runStart; j < runEnd; j++)
							{
								runGems.Add(gemBoard[j, i]);
							}
							burstGroup.AddGems(runGems);
							burstGroups.Add(burstGroup);
						}
						runStart = runEnd;
					}
					// Scanning stops once fewer than three cells are left after runStart, since no
					// new run of three can start there. With 8 columns this happens when runStart
					// reaches 6. The check comes after the body, so column 0 is always examined.
					if (runStart > gemBoard.Columns - 3)
					{
						break;
					}
				}
			}
			return burstGroups;
		}

		/// <summary>
		/// Matches GetRowBurstGroups with rows and columns exchanged: each column is scanned from
		/// top to bottom.
		/// </summary>
		public static List<BurstGroup> GetColumnBurstGroups(GemBoard gemBoard)
		{
			List<BurstGroup> burstGroups = new List<BurstGroup>();
			for (int i = 0; i < gemBoard.Columns; i++)
			{
				int runStart = 0;
				while (true)
				{
					int runEnd = runStart + 1;
					if (gemBoard[i, runStart] == null)
					{
						runStart = runEnd;
					}
					else
					{
						GlobalCommon.GemElement element = gemBoard[i, runStart].Element;
						int runLength = 1;
						while (runEnd < gemBoard.Rows && !(gemBoard[i, runEnd] == null) && gemBoard[i, runEnd].Element == element)
						{
							runEnd++;
							runLength++;
						}
						if (runLength >= 3)
						{
							BurstGroup burstGroup = new BurstGroup();
							List<Gem> runGems = new List<Gem>();
							for (int j = runStart; j < runEnd; j++)
							{
								runGems.Add(gemBoard[i, j]);
							}
							burstGroup.AddGems(runGems);
							burstGroups.Add(burstGroup);
						}
						runStart = runEnd;
					}
					// With 8 rows the scan of a column stops once runStart reaches 6.
					if (runStart > gemBoard.Rows - 3)
					{
						break;
					}
				}
			}
			return burstGroups;
		}
	}
}
