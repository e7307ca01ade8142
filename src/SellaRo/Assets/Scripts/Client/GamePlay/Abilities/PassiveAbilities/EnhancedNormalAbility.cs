/*
 * With a configured chance, attaches a buff to the target of a health change, sizing the buff from
 * that change.
 */
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.GamePlay.Battle;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities
{
    class EnhancedNormalAbility : PassiveAbility
    {
        [AbilityProperty(AbilityProperty.PropertyType.TypeBuffType)]
        public UnitBuff.AvailableBuffTypes BuffType;


        [AbilityProperty(AbilityProperty.PropertyType.TypeInt)]
        public int BuffTurnCount;

        [AbilityProperty(AbilityProperty.PropertyType.TypeFloat)]
        public float BuffValueMultiplier = 1f;

        [AbilityProperty(AbilityProperty.PropertyType.TypeInt)]
        public int BuffAttachedChancePercentage = 100;

        public override AbilityTriggerType TriggerType { get { return AbilityTriggerType.DontNeedToTrigger; }}
        protected override PendingAction UserInternal(object args, out bool triggered, out global::Common.Assets.Scripts.Common.IBinarySerializable onlineArgs)
        {
            // Online args are always the empty-args object, even when the roll fails.
            onlineArgs = new OnlinePassiveAbilityTriggeredEmptyArgs();
            triggered = Random.IsTrigger(BuffAttachedChancePercentage);
            if (triggered)
            {
                var theArg = args as EnhancedNormalAbilityArgs;
                // InitialHealthChange is negated before GetBuffValue scales it by
                // BuffValueMultiplier for the buff type. The buff then lasts BuffTurnCount turns
                // on the target, not on this unit.
                var value = UnitBuff.GetBuffValue(-theArg.InitialHealthChange, BuffValueMultiplier, BuffType);
                UnitBuff.SetupBuff(theArg.Target, this, BuffType, BuffTurnCount, value);
            }
            return PendingAction.CreateEmpty(null);
        }
    }
}
