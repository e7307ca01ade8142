/*
 * On a gem burst, rolls the configured chance. If the roll succeeds while some battle ability of
 * the gem's element cannot be used yet, it passes the gem to the unit's OnBurstingGem and shows
 * the localized ability name. Its logic matches EnergyAbsorb, apart from the trigger type and log
 * text. RemoteUnitUsed replays the effect elsewhere from the element, energy and item flag sent as
 * online args.
 */
using System.Linq;
using Assets.Scripts.Client.GamePlay.Abilities;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;
using SmartLocalization;
using UnityEngine;
using Random = Common.Assets.Scripts.Common.Random;


namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities
{
    class SuperCharge : PassiveAbility
    {
        [AbilityProperty(AbilityProperty.PropertyType.TypeInt)]
        public int TriggerChancePercentage;

        private GameObject _abilityTriggeredTextPrefab;

        public SuperCharge()
        {
        }

        protected override PendingAction UserInternal(object args, out bool triggered, out global::Common.Assets.Scripts.Common.IBinarySerializable onlineArgs)
        {
            var arg = args as OnHeroBurstingGemArgs;
            onlineArgs = null;
            // MyAny runs only after a successful roll. It looks for a battle ability of the same
            // element whose CanUse is false.
            triggered = Random.IsTrigger(TriggerChancePercentage) && Unit.Abilities.OfType<BattleAbility>().MyAny(ba => ba.GetElement() == arg.Gem.Element && !ba.CanUse());
            if (triggered)
            {
                InGameDebugManager.Instance.Append(string.Format("Unit {0} super charge, element {1}, energy {2}, item {3}", Unit.Id, arg.Gem.Element, arg.Gem.Energy, arg.Gem.TheItem != null));
                Unit.OnBurstingGem(arg.Gem);
                Unit.GetComponent<global::Scripts.Client.GamePlay.Battle.HeroCard>().DamageTextController.CreateBuffNotification(LanguageManager.Instance.GetTextValue(ClientDisplayName), true);
                // Built only when triggered; otherwise online args stay null.
                onlineArgs = new OnRemoteHeroBurstingGemArgs()
                {
                    Element = arg.Gem.Element,
                    Energy = arg.Gem.Energy,
                    HasItem = arg.Gem.TheItem != null
                };
            }
            return PendingAction.CreateEmpty(null);
        }

        /// <summary>
        /// Rebuilds the sent args from the reader and applies them through OnRemoteBurstingGem,
        /// without rolling the chance again.
        /// </summary>
        public override void RemoteUnitUsed(System.IO.BinaryReader reader)
        {
            var arg = new OnRemoteHeroBurstingGemArgs();
            arg.Deserialize(reader);
            InGameDebugManager.Instance.Append(string.Format("Remote unit {0} energy absorb, element {1}, energy {2}, item {3}", Unit.Id, arg.Element, arg.Energy, arg.HasItem.ToString()));
            Unit.OnRemoteBurstingGem(arg.Element, arg.Energy, arg.HasItem);
            Unit.GetComponent<global::Scripts.Client.GamePlay.Battle.HeroCard>().DamageTextController.CreateBuffNotification(LanguageManager.Instance.GetTextValue(ClientDisplayName), true);
        }

        public override AbilityTriggerType TriggerType
        {
            get { return AbilityTriggerType.OnBurstingGem; }
        }
    }
}
