using System.Linq;
using Assets.Scripts.Client.GamePlay.Abilities;
using Common.Assets.Scripts.Common;
using Scripts.Client.GamePlay.Battle;
using UnityEngine;

namespace Scripts.Client.GamePlay
{
    /// <summary>
    /// An item a gem can carry. The unit that bursts the gem uses it: the item charges Energy more
    /// into every battle ability of the item's element.
    /// </summary>
    public class GemItem : MonoBehaviour
    {
        public GlobalCommon.GemElement Element;

        public int Energy = 1;

        public void Use(BattleUnit unit)
        {
            foreach (var ability in unit.Abilities.OfType<BattleAbility>().Where(ba => ba.GetElement() == Element))
            {
                ability.EnergyCharge(Energy);
            }
        }
    }
}
