/*
 * Buff that changes a unit's attack by a signed percentage for a number of turns. Positive values
 * are shown as an increase and every other value as a decrease. SetValue stores the percentage and
 * turn count. Start plays the matching text, effect and sound, and RefreshTurnCount repeats the
 * text and effect without the sound. Name and icon name also follow the sign.
 */
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Battle;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    [UnitBuff.LinkToUnitBuff(UnitBuff.AvailableBuffTypes.AttackEnhance)]
    public class AttackEnhanceBuff : UnitBuff, IAttackValueChangedBuff, IFloatArgumentBuff, IAttributeDebuff
    {
        /// <summary>
        /// Signed percentage stored as given, such as 20 for +20% or -15 for -15%, without the
        /// integer truncation AbilityBoost applies.
        /// </summary>
        public float EnhancePercentage { get; set; }

        void Start()
        {
            Unit.GetComponent<HeroCard>().DamageTextController.CreateAttributeChangeText(EnhancePercentage > 0 ? DamageTextController.HeroAttributeChangeType.AttackIncrease : DamageTextController.HeroAttributeChangeType.AttackDecrease);
            ResourceManager.InstantiatePrefab("GamePlay", EnhancePercentage > 0 ? "Common/Prefabs/Buffs/FX_Upward" : "Common/Prefabs/Buffs/FX_Downward", Unit.gameObject, Vector3.zero, Quaternion.identity);
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.GamePlayCards, EnhancePercentage > 0 ? "BuffGood" : "BuffBad");
        }

        public override string Name
        {
            get { return EnhancePercentage > 0 ? "Attack Increased" : "Attack Decreased"; }
        }

        public override void OnRemoved()
        {
        }

        protected override string Description
        {
            // Custom format shows the sign, e.g. 20 gives "+20%" and -15 gives "-15%"; a value of
            // 0 prints as "+%".
            get { return string.Format("Attack value {0:+#;-#}%", EnhancePercentage); }
        }

        public override string BuffIconName
        {
            get { return EnhancePercentage > 0 ? "AttackEnhance" : "AttackDecreased"; }
        }

        public void SetValue(float value, int lastTurns)
        {
            // The remaining and total turn counts are both set to the given value.
            TurnsLeft = lastTurns;
            LastTurns = lastTurns;
            EnhancePercentage = value;
        }

        /// <summary>
        /// Only strictly negative values count, so at exactly 0 this returns false even though the
        /// name, icon and effects take the decrease branch.
        /// </summary>
        public bool IsNegative()
        {
            return EnhancePercentage < 0;
        }

        public override void RefreshTurnCount()
        {
            base.RefreshTurnCount();
            Unit.GetComponent<HeroCard>().DamageTextController.CreateAttributeChangeText(EnhancePercentage > 0 ? DamageTextController.HeroAttributeChangeType.AttackIncrease : DamageTextController.HeroAttributeChangeType.AttackDecrease);
            ResourceManager.InstantiatePrefab("GamePlay", EnhancePercentage > 0 ? "Common/Prefabs/Buffs/FX_Upward" : "Common/Prefabs/Buffs/FX_Downward", Unit.gameObject, Vector3.zero, Quaternion.identity);
        }
    }
}
