/*
 * Critical-chance buff that stores a whole-number percentage. When it starts or is refreshed, it
 * shows a crit-chance-increase text on the unit's HeroCard and spawns an upward FX prefab on the
 * unit. Description reports the percentage.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Battle;
using UnityEngine;

namespace Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    [UnitBuff.LinkToUnitBuff(UnitBuff.AvailableBuffTypes.CriticalHitChance)]
    public class CriticalHitChanceBuff : UnitBuff, IFloatArgumentBuff
    {
        /// <summary>
        /// Whole percent shown in Description and set by SetValue; a float argument of 12.9 becomes
        /// 12 because the cast truncates.
        /// </summary>
        public int ChancePercentage;

        private void Start()
        {
            Unit.GetComponent<HeroCard>().DamageTextController.CreateAttributeChangeText(DamageTextController.HeroAttributeChangeType.CriticalChanceIncrease);
            ResourceManager.InstantiatePrefab("GamePlay", "Common/Prefabs/Buffs/FX_Upward", Unit.gameObject);
        }

        public override string Name
        {
            get { return "Critical Chance"; }
        }

        public override void OnRemoved()
        {
            
        }

        protected override string Description
        {
            get { return string.Format("Critical hit chance +{0}%", ChancePercentage); }
        }

        public override string BuffIconName
        {
            get { return "CriticalChance"; }
        }

        public void SetValue(float value, int lastTurns)
        {
            TurnsLeft = lastTurns;
            LastTurns = lastTurns;
            ChancePercentage = (int) value;
        }

        public override void RefreshTurnCount()
        {
            // Base updates the turn counters first; the cue below repeats what Start shows, so a
            // re-applied buff is visible again.
            base.RefreshTurnCount();
            Unit.GetComponent<HeroCard>().DamageTextController.CreateAttributeChangeText(DamageTextController.HeroAttributeChangeType.CriticalChanceIncrease);
            ResourceManager.InstantiatePrefab("GamePlay", "Common/Prefabs/Buffs/FX_Upward", Unit.gameObject);
        }
    }
}
