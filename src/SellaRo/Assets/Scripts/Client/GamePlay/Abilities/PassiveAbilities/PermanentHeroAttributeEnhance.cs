/*
 * Configured with an attribute type, an integer value and a percentage flag, none of which this
 * code applies. UserInternal never triggers, leaves online args null and returns an empty pending
 * action.
 */
using Assets.Scripts.Client.GamePlay.Abilities;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities
{
    class PermanentHeroAttributeEnhance : PassiveAbility
    {
        [AbilityProperty(AbilityProperty.PropertyType.TypeInt)]
        public int EnhanceValue;

        [AbilityProperty(AbilityProperty.PropertyType.TypeBoolean)]
        public bool IsPercentage;

        [AbilityProperty(AbilityProperty.PropertyType.TypeHeroAttributeType)]
        public BattleAbility.HeroAttributeType EnhanceAttributeType;

        public override AbilityTriggerType TriggerType { get { return AbilityTriggerType.DontNeedToTrigger;} }

        protected override PendingAction UserInternal(object args, out bool triggered, out global::Common.Assets.Scripts.Common.IBinarySerializable onlineArgs)
        {
            triggered = false;
            onlineArgs = null;
            return PendingAction.CreateEmpty(null);
        }
    }
}
