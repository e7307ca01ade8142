/*
 * Speed buff that holds a percentage Value, shown in Description, and reports itself as
 * percentage-based through ISpeedChangeBuff. On start it shows a speed-increase text, spawns an
 * upward FX on the unit and plays a buff sound; on refresh it repeats the text and FX but not the
 * sound. Adding and removing it both fire the unit-speed-changed event so listeners can recompute
 * speed.
 */
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using UnityEngine;

namespace Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    [UnitBuff.LinkToUnitBuff(UnitBuff.AvailableBuffTypes.Haste)]
    public class Haste : UnitBuff, ISpeedChangeBuff, IFloatArgumentBuff
    {
        private void Start()
        {
            Unit.GetComponent<HeroCard>().DamageTextController.CreateAttributeChangeText(DamageTextController.HeroAttributeChangeType.SpeedIncrease);
            ResourceManager.InstantiatePrefab("GamePlay", "Common/Prefabs/Buffs/FX_Upward", Unit.gameObject);
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.GamePlayCards, "BuffGood", 1, false);
        }

        public int Value { get; set; }

        public override string Name
        {
            get { return "Haste"; }
        }

        protected override string Description
        {
            get { return string.Format("Speed +{0}%", Value); }
        }

        public override string BuffIconName
        {
            get { return "Haste"; }
        }

        /// <summary>
        /// Tells speed calculations to treat Value as a percentage, e.g. 20 meaning +20%, rather
        /// than a flat amount.
        /// </summary>
        public bool IsPercentage
        {
            get { return true; }
        }

        private void Awake()
        {
            
        }

        public override void OnAdded()
        {
            // Fired both on add and on remove, so anything tracking the unit's speed re-reads it
            // when the bonus starts and again when it ends.
            GamePlayContext.Instance.FireUnitSpeedChangedEvent(Unit);
        }

        public override void OnRemoved()
        {
            GamePlayContext.Instance.FireUnitSpeedChangedEvent(Unit);
        }

        public void SetValue(float value, int lastTurns)
        {
            TurnsLeft = lastTurns;
            LastTurns = lastTurns;
            // Cast truncates, so an argument of 15.8 gives a 15% bonus.
            Value = (int) value;
        }

        public override void RefreshTurnCount()
        {
            base.RefreshTurnCount();
            Unit.GetComponent<HeroCard>().DamageTextController.CreateAttributeChangeText(DamageTextController.HeroAttributeChangeType.SpeedIncrease);
            ResourceManager.InstantiatePrefab("GamePlay", "Common/Prefabs/Buffs/FX_Upward", Unit.gameObject);
        }
    }
}
