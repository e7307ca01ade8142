/*
 * Static wrapper over two System.Random generators. The online generator must be seeded through
 * InitializeOnlineSyncedSeed before any draw that asks for it. The offline generator is seeded on
 * first use from the clock unless InitializeOfflineSeed ran first. Each draw method chooses a
 * generator by its onlineSyncedRandom flag, draws one value and raises NewValueGenerated. Two
 * processes that seed the online generator with the same value and make the same calls in the same
 * order get the same numbers. One extra or skipped online draw on either side shifts every later
 * value. The generators and the event are static, so all callers share them.
 */
using System;

namespace Common.Assets.Scripts.Common
{
    /// <summary>
    /// The client and the server will each hold a copy of the Random class and sync with each other. It will maintains the same random cursor between server and the client so they will generates the same series of numbers using the same syntax.
    /// </summary>
    public class Random
    {
        /// <summary>
        /// Raised after each draw with the generator flag and the value as text: plain digits for
        /// integers, four decimals for doubles and floats. NextFloat(min, max) raises it once,
        /// through NextFloat.
        /// </summary>
        public static event Action<bool, string> NewValueGenerated;

        /// <summary>
        /// Stays null until InitializeOnlineSyncedSeed runs; OnlineSyncedInstance throws while it
        /// is null.
        /// </summary>
        private static System.Random _onlineSyncedRandom = null;

        private static System.Random _offlineRandom;

        /// <summary>
        /// Calling this again replaces the generator, so the online sequence restarts from the new
        /// seed.
        /// </summary>
        public static void InitializeOnlineSyncedSeed(int? seed = null)
        {
            if (seed != null)
            {
                _onlineSyncedRandom = new System.Random(seed.Value);
            }
            else
            {
                // Without a seed, the clock ticks truncated to int are used, and another process
                // can only reproduce the sequence if it receives the same seed explicitly.
                _onlineSyncedRandom = new System.Random((int)System.DateTime.Now.Ticks);
            }
        }

        /// <summary>
        /// Same seeding rules as the online generator, applied to the generator used when the flag
        /// is false.
        /// </summary>
        public static void InitializeOfflineSeed(int? seed = null)
        {
            if (seed != null)
            {
                _offlineRandom = new System.Random(seed.Value);
            }
            else
            {
                _offlineRandom = new System.Random((int)System.DateTime.Now.Ticks);
            }
        }

        /// <summary>
        /// Generates a random interger..
        /// </summary>
        /// <param name="minValue">Inclusive.</param>
        /// <param name="maxValue">Exclusive</param>
        public static int Next(int minValue, int maxValue, bool onlineSyncedRandom = false)
        {
            var selectedRandom = onlineSyncedRandom ? OnlineSyncedInstance : OfflineInstance;
            // System.Random.Next treats maxValue as exclusive, so Next(0, 6) yields 0..5. It
            // returns minValue when the two bounds are equal and throws
            // ArgumentOutOfRangeException when minValue is greater than maxValue.
            var returnValue = selectedRandom.Next(minValue, maxValue);
            if (NewValueGenerated != null)
            {
                NewValueGenerated(onlineSyncedRandom, returnValue.ToString());
            }
            return returnValue;
        }

        public static double NextDouble(bool onlineSyncedRandom)
        {
            var selectedRandom = onlineSyncedRandom ? OnlineSyncedInstance : OfflineInstance;
            var returnValue = selectedRandom.NextDouble();
            if (NewValueGenerated != null)
            {
                // Only the event text is rounded to four decimals; the returned value keeps full
                // precision.
                NewValueGenerated(onlineSyncedRandom, returnValue.ToString("F4"));
            }
            return returnValue;
        }

        public static float NextFloat(bool onlineSyncedRandom = false)
        {
            var selectedRandom = onlineSyncedRandom ? OnlineSyncedInstance : OfflineInstance;
            var returnValue = (float)selectedRandom.NextDouble();
            if (NewValueGenerated != null)
            {
                NewValueGenerated(onlineSyncedRandom, returnValue.ToString("F4"));
            }
            return returnValue;
        }

        /// <summary>
        /// Scales one NextFloat draw into the range; for example, min 2, max 5 and a draw of 0.5
        /// give 2 + 0.5 * 3 = 3.5. The bounds check runs before any draw, so a rejected call
        /// consumes no value from either generator.
        /// </summary>
        public static float NextFloat(float min, float max, bool onlineSyncedRandom = false)
        {
            if (min >= max) throw new Exception("min must be smaller than max!");
            return min + NextFloat(onlineSyncedRandom) * (max - min);
        }

        /// <summary>
        /// Validates chancePercentage before drawing, so an out-of-range value consumes nothing.
        /// </summary>
        public static bool IsTrigger(int chancePercentage, bool onlineSyncedRandom = false)
        {
            if (chancePercentage < 0 || chancePercentage > 100) throw new Exception("chancePercentage out of range [0, 100]" + chancePercentage);
            var selectedRandom = onlineSyncedRandom ? OnlineSyncedInstance : OfflineInstance;
            // A draw is made even for 0 or 100, which keeps the online sequence in step whatever
            // the chance.
            var returnValue = selectedRandom.Next(0, 100);
            if (NewValueGenerated != null)
            {
                NewValueGenerated(onlineSyncedRandom, returnValue.ToString());
            }
            // Triggers when a draw in 0..99 is below chancePercentage: 30 succeeds for draws
            // 0..29, which is 30 of 100 outcomes; 0 never triggers and 100 always triggers.
            return returnValue < chancePercentage ? true : false;
        }

        private static System.Random OnlineSyncedInstance
        {
            get
            {
                if (_onlineSyncedRandom == null) throw new Exception("You must call initialize before use the online synced random!");
                return _onlineSyncedRandom;
            }
        }

        /// <summary>
        /// Creates the offline generator lazily from the clock if InitializeOfflineSeed was never
        /// called.
        /// </summary>
        private static System.Random OfflineInstance => _offlineRandom ?? (_offlineRandom = new System.Random((int)System.DateTime.Now.Ticks));
    }
}
