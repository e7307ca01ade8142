/*
 * A List whose own indexer clamps reads past the end to the last element, with a range reader
 * built on that clamped indexer and an extension that copies any sequence into such a list.
 */
using System.Collections.Generic;

namespace Common.Assets.Scripts.Common
{
    public class UnboundList<T> : List<T>
    {
        public new T this[int i]
        {
            get
            {
                // For example, with Count 3 index 7 reads base[2]. Negative indexes are not
                // clamped, and an empty list throws. The clamping applies only through an
                // UnboundList-typed reference, because the indexer hides rather than overrides
                // List's.
                return i < this.Count ? base[i] : base[this.Count - 1];
            }
            set
            {
                base[i] = value;
            }
        }

        /// <summary>
        /// Lazy, and it reads through the clamped indexer; for example, {a,b,c} with Select(1, 4)
        /// yields b, c, c, c.
        /// </summary>
        public IEnumerable<T> Select(int startIndex, int elementCount)
        {
            for (int i = 0; i < elementCount; i++)
            {
                yield return this[i + startIndex];
            }
        }
    }

    public static class UnboundListExtensions
    {
        /// <summary>
        /// Copies the items, in order, into a new UnboundList.
        /// </summary>
        public static UnboundList<T> ToUnboundList<T>(this IEnumerable<T> items)
        {
            var list = new UnboundList<T>();
            list.AddRange(items);
            return list;
        }
    }
}
