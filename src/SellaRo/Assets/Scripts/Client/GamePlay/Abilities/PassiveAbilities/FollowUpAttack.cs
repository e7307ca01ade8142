/*
 * Holds a damage multiplier of 1 and a trigger chance of 100 percent by default. UserInternal
 * never triggers and sets no online args. It returns null rather than an empty pending action.
 */
using Assets.Scripts.Client.GamePlay.Abilities;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities
{
    class FollowUpAttack : PassiveAbility
    {
        [AbilityProperty(AbilityProperty.PropertyType.TypeFloat)]
        public float DamageMultiplier = 1f;

        [AbilityProperty(AbilityProperty.PropertyType.TypeInt)]
        public int ChancePercentage = 100;

        public override AbilityTriggerType TriggerType { get { return AbilityTriggerType.DontNeedToTrigger; }}
        protected override PendingAction UserInternal(object args, out bool triggered, out global::Common.Assets.Scripts.Common.IBinarySerializable onlineArgs)
        {
            triggered = false;
            onlineArgs = null;
            return null;
        }
    }
}
