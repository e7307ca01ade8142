/*
 * Gathers gem lists that burst together into one unit, fuses units that share any gem, and derives
 * damage, a serializable BurstResults snapshot, and board positions for a super gem and a combo
 * message. A group is built by calling AddGems once or more. The static Merge then collapses
 * overlapping groups. CalculateDamage, ToBurstResults and the location finders read the merged
 * Gems set and GemGroups lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Assets.Scripts.Common;
using Random = Common.Assets.Scripts.Common.Random;
namespace Scripts.Client.GamePlay
{
    public class BurstGroup
    {
        /// <summary>
        /// Gems is the union of every list in GemGroups. A gem shared by two lists appears once
        /// here but in both lists of GemGroups.
        /// </summary>
        public HashSet<Gem> Gems = new HashSet<Gem>();
        public List<List<Gem>> GemGroups = new List<List<Gem>>();

        public void AddGems(List<Gem> gems)
        {
            // The list reference itself is stored, so later changes to the caller's list show up
            // in GemGroups.
            GemGroups.Add(gems);

            foreach (var gem in gems)
            {
                Gems.Add(gem);
            }
        }

        public bool HasSameGem(IEnumerable<Gem> gems)
        {
            return gems.MyAny(gem => Gems.Contains(gem));
        }

        /// <summary>
        /// Appends the other group's lists and unions its gems into this group; otherGroup itself
        /// is left unchanged.
        /// </summary>
        public void Merge(BurstGroup otherGroup)
        {
            GemGroups.AddRange(otherGroup.GemGroups);

            foreach (var gem in otherGroup.Gems)
            {
                Gems.Add(gem);
            }
        }

        /// <summary>
        /// Builds the result by scanning the remaining inputs; an input that shares a gem with an
        /// existing result group is folded into it, and the scan restarts. When no input overlaps,
        /// the first input becomes a new result group. Inputs A{1,2,3}, B{4,5,6}, C{3,4,7}: A is
        /// moved, C joins A through gem 3, then B joins A through gem 4, giving one group. The
        /// caller's list ends up empty.
        /// </summary>
        public static List<BurstGroup> Merge(ref List<BurstGroup> burstGroups)
        {
            List<BurstGroup> mergedGroups = new List<BurstGroup>();

            while (burstGroups.Count != 0)
            {
                bool stillMerging = false;
                foreach (var burstGroup in burstGroups)
                {
                    // Check if we can merge with a gem group
                    var mergedGroup = CanMerge(mergedGroups, burstGroup);

                    // merge
                    if (mergedGroup != null)
                    {
                        mergedGroup.Merge(burstGroup);
                        // Removing from the list during foreach would make the next iteration
                        // throw, so the break right after it is required.
                        burstGroups.Remove(burstGroup);
                        stillMerging = true;
                        break;
                    }
                }

                // no more merge, move the first burst group to merged group
                if (!stillMerging)
                {
                    mergedGroups.Add(burstGroups.MyFirst());
                    burstGroups.Remove(burstGroups.MyFirst());     // no more merge
                }
            }

            return mergedGroups;
        }

        private static BurstGroup CanMerge(IEnumerable<BurstGroup> mergedGroups, BurstGroup otherGroup)
        {
            return mergedGroups.MyFirstOrDefault(group => group.HasSameGem(otherGroup.Gems));
        }

        /// <summary>
        /// Three gems give the plain sum of BaseDamage, four give the sum ×1.25 rounded up, and
        /// five or more give the sum ×1.5 rounded up. For example, five gems worth 7 each give
        /// 35×1.5 = 52.5, which becomes 53. Fewer than three gems throws.
        /// </summary>
        public int CalculateDamage()
        {
            if (Gems.Count == 3)
            {
                return Gems.MySum(g => g.BaseDamage);
            }
            else if (Gems.Count == 4)
            {
                return (int)Math.Ceiling(Gems.MySum(g => g.BaseDamage) * 1.25f);
            }
            else if (Gems.Count >= 5)
            {
                return (int)Math.Ceiling(Gems.MySum(g => g.BaseDamage) * 1.5f);
            }
            else
            {
                throw new UnityEngine.UnityException("Failed to Calculate Damage for invalid gem count = " + Gems.Count);
            }
        }

        /// <summary>
        /// Produces one BurstResults per group, in the same order as the input.
        /// </summary>
        public static List<BurstResults> GenerateBurstResults(List<BurstGroup> burstGroups)
        {
            List<BurstResults> results = new List<BurstResults>();
            foreach (var item in burstGroups)
            {
                results.Add(item.ToBurstResults());
            }
            return results;
        }

        /// <summary>
        /// Copies only location and element, so the snapshot keeps no references to live Gem
        /// objects.
        /// </summary>
        public BurstResults ToBurstResults()
        {
            var results = new BurstResults();
            foreach (var gem in Gems)
            {
                results.Gems.Add(new BurstResults.BurstGem()
                {
                    LogicLocation = gem.LogicLocation,
                    Element = gem.Element
                });
            }

            foreach (var gemlist in GemGroups)
            {
                List<BurstResults.BurstGem> burstGemlist = new List<BurstResults.BurstGem>();
                foreach (var gem in gemlist)
                {
                    burstGemlist.Add(new BurstResults.BurstGem()
                    {
                        LogicLocation = gem.LogicLocation,
                        Element = gem.Element
                    });
                }
                results.GemGroups.Add(burstGemlist);
            }

            return results;
        }

        /// <summary>
        /// Find a Logic location as the super gem appear position. 
        /// If there is only one group, return the gem moved by the player, or a random gem
        /// If there are more groups, return the first gem that exists in two groups
        /// </summary>
        public GemLocation FindLogicLocationForSuperGem()
        {
            // With a single group, the gem the player moved wins. Random.Next is still called even
            // when such a gem exists.
            if (GemGroups.Count == 1)
            {
                var playerMovedGem = Gems.MyFirstOrDefault(g => g.PlayerMoved);
                int randomIndex = Random.Next(0, Gems.Count, false);
                var randomGem = Gems.MyToList()[randomIndex];
                var location = playerMovedGem != null ? playerMovedGem.LogicLocation : randomGem.LogicLocation;
                return new GemLocation(location.X, location.Y);
            }
            else if (GemGroups.Count >= 2)
            {
                // With several groups, this returns the first gem, in set enumeration order, whose
                // location appears in exactly two lists. A location shared by three or more lists
                // is not chosen.
                foreach (var gem in Gems)
                {
                    int count = 0;
                    foreach (var gemGroup in GemGroups)
                    {
                        if (gemGroup.MyAny(g => g.LogicLocation == gem.LogicLocation))
                        {
                            count++;
                        }
                    }

                    if (count == 2)
                    {
                        return new GemLocation(gem.LogicLocation.X, gem.LogicLocation.Y);
                    }
                }
                throw new Exception("Strange thing happens! There should be at least one gem exists in two gem groups!");
            }
            else
            {
                throw new Exception("FindLogicLocationForSuperGem failed becuase the burst group count is 0!");
            }
        }

        /// <summary>
        /// Groups of up to four gems use the integer mean of the X and Y coordinates, truncated.
        /// For example, X values 2, 3, 3 give 8/3 = 2.67, which becomes 2. Larger groups reuse the
        /// super gem location.
        /// </summary>
        public GemLocation FindComboMessageGemLocation()
        {
            if (Gems.Count <= 4)
            {
                var avgLogicX = (int)((float)Gems.MySum(g => g.LogicLocation.X) / Gems.Count);
                var avgLogicY = (int)((float)Gems.MySum(g => g.LogicLocation.Y) / Gems.Count);
                return new GemLocation(avgLogicX, avgLogicY);
            }
            else
            {
                return this.FindLogicLocationForSuperGem();
            }
        }
    }
}
