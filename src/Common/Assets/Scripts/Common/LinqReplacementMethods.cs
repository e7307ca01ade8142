/*
 * Extension methods that count, sum, test, pick, copy, filter and project sequences with plain
 * foreach loops. Every method reads its source at call time, so there is no deferred execution:
 * MyWhere and MySelect build and return a complete List, and later changes to the source do not
 * show up in their results. MyAny, MyAll, MyFirst, MyFirstOrDefault and HasConsequtiveItem stop at
 * the first element that settles the answer. The remaining methods read the whole sequence. The
 * methods share no state.
 */
using System;
using System.Collections.Generic;

namespace Common.Assets.Scripts.Common
{
    /// <summary>
    /// Replacement for LINQ methods so we don't need to invoke Linq. 
    /// (Linq invocation can sometimes be bad when use with IL2CPP).
    /// </summary>
    public static class LinqReplacementMethods
    {
        /// <summary>
        /// Walks the entire sequence even when it is a collection that already knows its count, and
        /// returns 0 for an empty sequence.
        /// </summary>
        public static int MyCount<T>(this IEnumerable<T> items)
        {
            int count = 0;
            foreach (var toCount in items)
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// Counts only the items for which predicate returns true; for example, {1,2,3,4} with x
        /// =&gt; x % 2 == 0 gives 2.
        /// </summary>
        public static int MyCount<T>(this IEnumerable<T> items, Func<T, bool> predicate)
        {
            int count = 0;
            foreach (var toCount in items)
            {
                if (predicate(toCount))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// In the default unchecked context, a total beyond int.MaxValue wraps around instead of
        /// throwing.
        /// </summary>
        public static int MySum(this IEnumerable<int> items)
        {
            int result = 0;
            foreach (var toSum in items)
            {
                result += toSum;
            }
            return result;
        }

        /// <summary>
        /// Adds in list order in single precision, so a long run of small values can lose precision
        /// against a large running total.
        /// </summary>
        public static float MySum(this IEnumerable<float> items)
        {
            float result = 0;
            foreach (var toSum in items)
            {
                result += toSum;
            }
            return result;
        }

        /// <summary>
        /// Calls selector exactly once per item and adds the results with the same int overflow
        /// behaviour as MySum(IEnumerable&lt;int&gt;).
        /// </summary>
        public static int MySum<T>(this IEnumerable<T> items, Func<T, int> selector)
        {
            int result = 0;
            foreach (var toSum in items)
            {
                result += selector(toSum);
            }
            return result;
        }

        public static float MySum<T>(this IEnumerable<T> items, Func<T, float> selector)
        {
            float result = 0;
            foreach (var toSum in items)
            {
                result += selector(toSum);
            }
            return result;
        }

        /// <summary>
        /// Returns at the first item that passes, so later items are never evaluated; an empty
        /// sequence gives false.
        /// </summary>
        public static bool MyAny<T>(this IEnumerable<T> items, Func<T, bool> predict)
        {
            foreach (var consider in items)
            {
                if (predict(consider))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns at the first item that fails; an empty sequence gives true because no item
        /// fails.
        /// </summary>
        public static bool MyAll<T>(this IEnumerable<T> items, Func<T, bool> predict)
        {
            foreach (var consider in items)
            {
                if (!predict(consider))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// With a null predicate the first element is returned; an empty sequence, or one with no
        /// match, throws a plain Exception instead of returning a default.
        /// </summary>
        public static T MyFirst<T>(this IEnumerable<T> items, Func<T, bool> predict = null)
        {
            foreach (var consider in items)
            {
                if (predict == null) return consider;
                if (predict(consider))
                {
                    return consider;
                }
            }
            throw new Exception("No matching element!");
        }

        /// <summary>
        /// Returns default(T) when nothing matches, so for value types a real 0 or false cannot be
        /// told apart from "not found".
        /// </summary>
        public static T MyFirstOrDefault<T>(this IEnumerable<T> items, Func<T, bool> predict = null)
        {
            foreach (var consider in items)
            {
                if (predict == null)
                {
                    return consider;
                }
                if (predict(consider))
                {
                    return consider;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Collects every matching item into a list and returns the last one, so the whole sequence
        /// is read and memory grows with the number of matches; a null predicate treats every item
        /// as matching.
        /// </summary>
        public static T MyLastOrDefault<T>(this IEnumerable<T> items, Func<T, bool> predict = null)
        {
            List<T> consider = new List<T>();
            foreach (var each in items)
            {
                if (predict == null || predict(each))
                {
                    consider.Add(each);
                }
            }
            return consider.Count > 0 ? consider[consider.Count - 1] : default(T);
        }

        /// <summary>
        /// Copies the items into a new List, so later changes to either one do not affect the
        /// other.
        /// </summary>
        public static List<T> MyToList<T>(this IEnumerable<T> items)
        {
            return new List<T>(items);
        }

        /// <summary>
        /// A null predicate keeps every item; the result is a finished List exposed as IEnumerable,
        /// not a lazy filter.
        /// </summary>
        public static IEnumerable<T> MyWhere<T>(this IEnumerable<T> items, Func<T, bool> predict)
        {
            List<T> considerdItems = new List<T>();
            foreach (var consider in items)
            {
                if (predict == null || predict(consider))
                {
                    considerdItems.Add(consider);
                }
            }
            return considerdItems;
        }

        /// <summary>
        /// Applies selector to every item immediately and returns the stored results in source
        /// order.
        /// </summary>
        public static IEnumerable<T2> MySelect<T1, T2>(this IEnumerable<T1> items, Func<T1, T2> selector)
        {
            List<T2> each = new List<T2>();
            foreach (var consider in items)
            {
                each.Add(selector(consider));
            }
            return each;
        }

        /// <summary>
        /// Finds the first run of at least number adjacent matching items and returns that run
        /// through consequtiveItems. For example, {1,2,2,3,2,2,2} with x == 2 and number 3: the 1
        /// resets the run, the first two 2s reach a count of 2, the 3 resets, and the last three 2s
        /// reach 3, so the result is true with [2,2,2]. On false, the out list holds only the
        /// trailing partial run. A null predicate counts every item.
        /// </summary>
        public static bool HasConsequtiveItem<T>(this IEnumerable<T> items, int number, Func<T, bool> predict, out List<T> consequtiveItems)
        {
            consequtiveItems = new List<T>();
            int sum = 0;
            foreach (var consider in items)
            {
                if (predict == null || predict(consider))
                {
                    sum++;
                    consequtiveItems.Add(consider);
                    if (sum >= number)
                    {
                        return true;
                    }
                }
                else
                {
                    // A non-matching item breaks the run, so the counter and the collected items
                    // start over together.
                    sum = 0;
                    consequtiveItems.Clear();
                }
            }
            return false;
        }
    }
}
