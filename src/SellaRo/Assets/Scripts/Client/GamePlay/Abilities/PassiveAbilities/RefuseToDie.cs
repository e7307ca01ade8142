/*
 * Keeps its unit alive at 1 health when a single incoming damage reaches a set share of the unit's
 * final health, and shows a notification when it does.
 */
using Assets.Scripts.Client.GamePlay.Abilities;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities
{
    public class RefuseToDie : PassiveAbility
    {
        private const float NotificationDelay = 0.3f;


        public RefuseToDie()
        {
        }

        [AbilityProperty(AbilityProperty.PropertyType.TypeInt)]
        public int TriggerHealthPercentage;

        public override AbilityTriggerType TriggerType { get { return AbilityTriggerType.DontNeedToTrigger; } }
        protected override PendingAction UserInternal(object args, out bool triggered, out global::Common.Assets.Scripts.Common.IBinarySerializable onlineArgs)
        {
            onlineArgs = null;
            // Args must be a boxed int holding the incoming damage; any other type throws at this
            // cast.
            var incomingDamage = (int)args;
            // The bar is rounded up: FinalHealth 1000 at 30 percent gives 300, and 250 at 30 gives
            // 75. Damage of 75 or more would then trigger.
            var bar = Mathf.CeilToInt(Unit.FinalHealth * (TriggerHealthPercentage/100f));
            if (incomingDamage >= bar)
            {
                Unit.CurrentHealth = 1;
                triggered = true;
                CreateBuffTriggeredNotification();
            }
            else
            {
                triggered = false;
            }
            return null;
        }

        private void CreateBuffTriggeredNotification()
        {
            // Shows a fixed English label rather than a localized name.
            Unit.GetComponent<global::Scripts.Client.GamePlay.Battle.HeroCard>().DamageTextController.CreateBuffNotification("Refuse To Die", true);
        }
    }
}
