/*
 * Holds two values of the same type; both are set by the constructor and can still be changed
 * afterwards.
 */
namespace Common.Assets.Scripts.Common
{
    public class Pair<T>
    {
        public Pair(T first, T second)
        {
            First = first;
            Second = second;
        }

        public T First { get; set; }

        public T Second { get; set; }
    }
}
