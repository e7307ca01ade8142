/*
 * Heals its unit by a percentage of the damage each of its attacks deals, and always reports
 * itself as triggered.
 */
using Assets.Scripts.Client.GamePlay.Abilities;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.GamePlay.Battle;
using UnityEngine;

namespace Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities
{
    public class StealHealthPercentage : PassiveAbility
    {
        [AbilityProperty(AbilityProperty.PropertyType.TypeFloat)]
        public float Percentage;
        protected override PendingAction UserInternal(object args, out bool triggered, out global::Common.Assets.Scripts.Common.IBinarySerializable onlineArgs)
        {
            var attackArgs = args as OnDoingAttackArgs;
            var finalDamage = DamageArbitrator.GetFinalDamage(attackArgs.InitialDamage, attackArgs.Element, attackArgs.Target);
            // The heal is the final damage times Percentage over 100, truncated, and at least 1.
            // For example, 250 damage at 10 gives 25, while 5 damage at 10 gives 0.5, which is cut
            // to 0 and raised to 1.
            var health = Mathf.Max(1, (int) (finalDamage*Percentage/100f));
            onlineArgs = new OnlinePassiveAbilityTriggeredEmptyArgs();
            triggered = true;
            // The heal is a single Wood health change applied to this ability's own unit, and its
            // pending action is returned to the caller.
            var healArgs = new BattleUnit.HealthChangedArgs(health, GlobalCommon.GemElement.Wood, false, false, false, BattleAbility.HitEffectType.Heal, false);
            return Unit.HealthChange(new System.Collections.Generic.List<BattleUnit.HealthChangedArgs>() { healArgs }, false);
        }

        public override AbilityTriggerType TriggerType
        {
            get { return AbilityTriggerType.OnDoingAttack; }
        }
    }
}
