using System.Collections;
using System.Collections.Generic;
using Scripts.Client.GamePlay;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Gems
{
    /// <summary>
    /// The super gem of an L or T shaped group of five or more. Its burst sweeps both its row and
    /// its column outwards from it.
    /// </summary>
    public class CrossLineExplosionGem : SuperGem
    {
        public override string ToString()
        {
            return string.Format("Cross Line Explosion Gem [{0}, {1}]", LogicLocation.X, LogicLocation.Y);
        }

        public override IEnumerator Burst(int comboCount)
        {
            StartExplosion(Board.CrosslineBombGemBurstPrefab);

            var shockWave = Instantiate(Board.CrosslineBombGemShockWavePrefab);
            shockWave.transform.position = transform.position;
            shockWave.transform.SetParent(Board.transform, true);

            yield return BurstAffectedGems(GetExplosionArea(), comboCount);

            Board.SendGemToPool(this);
        }

        /// <summary>
        /// The other gems in this gem's row and column, leaving out empty slots, gems already
        /// affected and gems already bursting.
        /// </summary>
        private List<Gem> GetExplosionArea()
        {
            var ret = new List<Gem>();

            for (int x = 0; x < Board.Columns; x++)
            {
                AddIfFree(ret, x, LogicLocation.Y);
            }
            for (int y = 0; y < Board.Rows; y++)
            {
                AddIfFree(ret, LogicLocation.X, y);
            }
            return ret;
        }

        private void AddIfFree(List<Gem> gems, int x, int y)
        {
            var gem = Board[x, y];
            if (gem == null || gem == this || gem.BeingAffected || gem.Bursting || gems.Contains(gem))
            {
                return;
            }
            gems.Add(gem);
        }
    }
}
