/*
 * Bound to the got-hit trigger, with a trigger chance that defaults to 100 percent. UserInternal
 * never triggers, produces no online args and returns an empty pending action, so using it changes
 * nothing.
 */
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.GamePlay.Battle;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities
{
    public class CounterAttack : PassiveAbility
    {
        [AbilityProperty(AbilityProperty.PropertyType.TypeInt)]
        public int TriggerChancePercentage = 100;


        public CounterAttack()
        {
        }

        public override AbilityTriggerType TriggerType
        {
            get { return AbilityTriggerType.OnGotHit; }
        }

        protected override PendingAction UserInternal(object args, out bool triggered, out global::Common.Assets.Scripts.Common.IBinarySerializable onlineArgs)
        {
            triggered = false;
            onlineArgs = null;
            return PendingAction.CreateEmpty(null);
        }
    }
}
