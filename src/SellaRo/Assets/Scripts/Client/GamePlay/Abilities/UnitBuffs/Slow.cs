/*
 * Speed debuff that stores an integer percentage and reports itself as negative and
 * percentage-based. Both OnAdded and OnRemoved fire the context's speed-changed event for the
 * unit, so listeners can recompute its speed. Start shows the speed-decrease text, the downward FX
 * and the bad-buff sound. RefreshTurnCount resets the duration and replays the text and FX without
 * the sound.
 */
namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs {

    using global::Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;

    using global::Scripts.Client.Common;
    using global::Scripts.Client.GamePlay;
    using global::Scripts.Client.GamePlay.Battle;

    using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
    using SellaRo.Assets.Scripts.Client.Audio;

    using UnityEngine;

    [UnitBuff.LinkToUnitBuff(UnitBuff.AvailableBuffTypes.Slow)]
    public class Slow : UnitBuff, ISpeedChangeBuff, IFloatArgumentBuff, IAttributeDebuff
    {
        private void Start()
        {
            Unit.GetComponent<HeroCard>().DamageTextController.CreateAttributeChangeText(DamageTextController.HeroAttributeChangeType.SpeedDecrease);
            ResourceManager.InstantiatePrefab("GamePlay", "Common/Prefabs/Buffs/FX_Downward", Unit.gameObject, Vector3.zero, Quaternion.identity);
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.GamePlayCards, "BuffBad", 1);
        }

        /// <summary>
        /// Truncated from the float passed to SetValue. Description shows its absolute value, so 20
        /// and -20 both read "Speed -20%".
        /// </summary>
        public int Value
        {
            get; set;
        }

        public override string Name
        {
            get
            {
                return "Slow";
            }
        }

        protected override string Description
        {
            get
            {
                return string.Format("Speed -{0}%", Mathf.Abs(Value));
            }
        }

        public override string BuffIconName
        {
            get
            {
                return "Slow";
            }
        }

        /// <summary>
        /// Always true: Value is a percentage, not a flat amount.
        /// </summary>
        public bool IsPercentage
        {
            get
            {
                return true;
            }
        }

        private void Awake()
        {
        }

        /// <summary>
        /// SetupBuff calls this after SetValue, so the event fires with Value already set.
        /// </summary>
        public override void OnAdded()
        {
            GamePlayContext.Instance.FireUnitSpeedChangedEvent(Unit);
        }

        /// <summary>
        /// When expiry comes through TurnsLeft, the buff has already left StatusEffects by the time
        /// this event fires.
        /// </summary>
        public override void OnRemoved()
        {
            GamePlayContext.Instance.FireUnitSpeedChangedEvent(Unit);
        }

        public void SetValue(float value, int lastTurns)
        {
            TurnsLeft = lastTurns;
            LastTurns = lastTurns;
            // 12.7 becomes 12.
            Value = (int)value;
        }

        /// <summary>
        /// Always true: this buff lowers speed.
        /// </summary>
        public bool IsNegative()
        {
            return true;
        }


        public override void RefreshTurnCount()
        {
            // The base call resets TurnsLeft to LastTurns, and the feedback is replayed without
            // the sound.
            base.RefreshTurnCount();
            Unit.GetComponent<HeroCard>().DamageTextController.CreateAttributeChangeText(DamageTextController.HeroAttributeChangeType.SpeedDecrease);
            ResourceManager.InstantiatePrefab("GamePlay", "Common/Prefabs/Buffs/FX_Downward", Unit.gameObject, Vector3.zero, Quaternion.identity);
        }
    }
}
