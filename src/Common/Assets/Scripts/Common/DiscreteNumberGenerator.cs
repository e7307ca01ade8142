using System;
using System.Collections.Generic;

namespace Common.Assets.Scripts.Common
{
    /// <summary>
    /// Picks one of the added numbers with a chance proportional to its weight; a number with
    /// weight 0 is never picked.
    /// </summary>
    public class DiscreteNumberGenerator
    {
        private readonly List<int> _weights = new List<int>();
        private readonly List<int> _numbers = new List<int>();
        private int _totalWeight;

        public void Add(int weight, int number)
        {
            if (weight < 0)
            {
                throw new ArgumentOutOfRangeException("weight");
            }

            _weights.Add(weight);
            _numbers.Add(number);
            _totalWeight += weight;
        }

        /// <summary>
        /// Draws exactly one value from Random, so online synced draws stay in step on both sides.
        /// For example weights 1 and 3 give the second number three times out of four.
        /// </summary>
        public int GenerateNumber(bool onlineSyncedRandom)
        {
            if (_totalWeight <= 0)
            {
                throw new InvalidOperationException("At least one number with a positive weight is needed!");
            }

            int roll = Random.Next(0, _totalWeight, onlineSyncedRandom);
            int cumulative = 0;
            for (int i = 0; i < _numbers.Count; i++)
            {
                cumulative += _weights[i];
                if (roll < cumulative)
                {
                    return _numbers[i];
                }
            }

            // Not reached: roll is always below the total weight.
            return _numbers[_numbers.Count - 1];
        }
    }
}
