using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Gems
{
    /// <summary>
    /// The super gem of a straight line of five or more. Its burst strikes every gem of one
    /// element: the element of the gem it was swapped with, or else the element most gems on the
    /// board have. The struck gems shake for a moment before they burst.
    /// </summary>
    public class PrecisionBombGem : SuperGem
    {
        public override string ToString()
        {
            return string.Format("Precision Bomb Gem [{0}, {1}]", LogicLocation.X, LogicLocation.Y);
        }

        public override IEnumerator Burst(int comboCount)
        {
            StartExplosion(Board.PrecisionBombGemBurstPrefab);

            GlobalCommon.GemElement targetElement = GetTargetElement();
            List<Gem> affectedGems = Board.Gems.Where(g => g.Element == targetElement && !g.BeingAffected && !g.Bursting).ToList();

            foreach (var gem in affectedGems)
            {
                gem.BeingAffected = true;
                gem.Shake(0.1f, 0.3f, false, false);
            }

            yield return new WaitForSeconds(GemBoardSettings.Instance.PrecisionBombShakeAffectedGemsDuration);

            foreach (var gem in affectedGems)
            {
                gem.StopShake();
            }

            yield return BurstAffectedGems(affectedGems, comboCount);

            Board.SendGemToPool(this);
        }

        private GlobalCommon.GemElement GetTargetElement()
        {
            if (SwappedWith != null && SwappedWith.Element != GlobalCommon.GemElement.Void)
            {
                return SwappedWith.Element;
            }

            // Ties go to the element declared first.
            return Board.Gems
                .Where(g => g.Element != GlobalCommon.GemElement.Void)
                .GroupBy(g => g.Element)
                .OrderByDescending(group => group.Count())
                .ThenBy(group => group.Key)
                .Select(group => group.Key)
                .DefaultIfEmpty(GlobalCommon.GemElement.Void)
                .First();
        }
    }
}
