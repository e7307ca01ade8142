/*
 * When its unit is hit, this ability sends a health change back to the attacker. If
 * ReflectMeleeDamageOnly is set, only melee hits are reflected.
 */
using System.Collections.Generic;
using Assets.Scripts.Client.GamePlay.Abilities;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.GamePlay.Battle;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities
{
    
    public class DamageReflect : PassiveAbility
    {
        [AbilityProperty(AbilityProperty.PropertyType.TypeBoolean)]
        public bool ReflectMeleeDamageOnly;

        [AbilityProperty(AbilityProperty.PropertyType.TypeFloat)]
        public float Multiplier;

        [AbilityProperty(AbilityProperty.PropertyType.TypeBoolean)]
        public bool FixedDamage;

        //True, use myself's element. False, use Attacker's element.
        [AbilityProperty(AbilityProperty.PropertyType.TypeBoolean)]
        public bool MyElement;


        public override AbilityTriggerType TriggerType
        {
            get { return AbilityTriggerType.OnGotHit; }
        }

        protected override PendingAction UserInternal(object args, out bool triggered, out global::Common.Assets.Scripts.Common.IBinarySerializable onlineArgs)
        {
            var dealtDamage = args as DealtDamageArgs;
            // Passes for any melee hit, and for every hit when ReflectMeleeDamageOnly is false.
            if (dealtDamage.IsMeleeAttack || !ReflectMeleeDamageOnly)
            {
                var element = MyElement ? Unit.MajorElement: dealtDamage.Attacker.MajorElement;
                // With FixedDamage the amount is minus Multiplier times this unit's attack for its
                // major element: Multiplier 0.5 and attack 200 give -100. Otherwise it is the
                // hit's final damage times Multiplier: 80 at 0.5 gives 40.
                var finalDamage = FixedDamage ? -Multiplier * Unit.GetFinalAttackValue(Unit.MajorElement) : dealtDamage.FinalDamage * Multiplier;
                // Reflecting with this unit's element shows that element's hit effect; otherwise a
                // bare-handed hit effect is used.
                var effectType = MyElement ? BattleAbility.GetHitEffectTypeFromElement(Unit.MajorElement) : BattleAbility.HitEffectType.HitBareHanded;
                var healthChange = new BattleUnit.HealthChangedArgs(finalDamage, element, false,false, true, effectType, false);
                onlineArgs = null;
                triggered = true;
                // The change is applied to the attacker, and its pending action is returned so the
                // caller can run it.
                return dealtDamage.Attacker.HealthChange(new List<BattleUnit.HealthChangedArgs>(){healthChange}, true);
            }

            onlineArgs = null;
            triggered = false;
            return PendingAction.CreateEmpty(null);
        }
    }
}
