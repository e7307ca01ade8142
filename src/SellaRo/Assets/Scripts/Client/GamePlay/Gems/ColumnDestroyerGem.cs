using System.Collections.Generic;
using Scripts.Client.GamePlay;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Gems
{
    /// <summary>
    /// A row destroyer turned upright: its burst sweeps its own column instead of its row.
    /// </summary>
    public class ColumnDestroyerGem : RowDestroyerGem
    {
        protected override string ShockWavePrefabPath
        {
            get { return "Common/Prefabs/Gems/ColumnDestroyerShockWave"; }
        }

        public override string ToString()
        {
            return string.Format("Column Destroyer Gem {2}[{0}, {1}]", LogicLocation.X, LogicLocation.Y, Element);
        }

        /// <summary>
        /// Returns the other gems in this gem's column, leaving out empty slots, gems already
        /// affected and gems already bursting.
        /// </summary>
        protected override List<Gem> GetExplosionArea()
        {
            var ret = new List<Gem>();

            for (int y = 0; y < Board.Rows; y++)
            {
                if (y == LogicLocation.Y)
                    continue;
                var gem = Board[LogicLocation.X, y];
                if (gem == null || gem.BeingAffected || gem.Bursting)
                    continue;
                ret.Add(gem);
            }
            return ret;
        }
    }
}
