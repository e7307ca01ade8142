/*
 * When an allied hero bursts a gem, this ability may let its unit absorb the gem itself. That
 * happens on a successful chance roll, and only if the unit has a battle ability of the gem's
 * element that cannot be used yet. The local path passes the gem to the unit, shows the localized
 * name and packs the element, energy and item flag into online args. RemoteUnitUsed reads those
 * args back and replays the same effect for a unit driven from elsewhere.
 */
using System.Linq;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;
using SmartLocalization;
using UnityEngine;
using Random = Common.Assets.Scripts.Common.Random;


namespace Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities
{
    public class EnergyAbsorb : PassiveAbility
    {
        [AbilityProperty(AbilityProperty.PropertyType.TypeInt)]
        public int TriggerChancePercentage;

        private GameObject _abilityTriggeredTextPrefab;

        public EnergyAbsorb()
        {
        }

        protected override PendingAction UserInternal(object args, out bool triggered, out global::Common.Assets.Scripts.Common.IBinarySerializable onlineArgs)
        {
            var arg = args as OnHeroBurstingGemArgs;
            onlineArgs = null;
            // The roll comes first and short-circuits, so the scan of the unit's battle abilities
            // only runs after a successful roll.
            triggered = Random.IsTrigger(TriggerChancePercentage) && Unit.Abilities.OfType<BattleAbility>().MyAny(ba => ba.GetElement() == arg.Gem.Element && !ba.CanUse());
            if (triggered)
            {
                InGameDebugManager.Instance.Append(string.Format("Unit {0} energy absorb, element {1}, energy {2}, item {3}", Unit.Id, arg.Gem.Element, arg.Gem.Energy, arg.Gem.TheItem != null));
                Unit.OnBurstingGem(arg.Gem);
                Unit.GetComponent<global::Scripts.Client.GamePlay.Battle.HeroCard>().DamageTextController.CreateBuffNotification(LanguageManager.Instance.GetTextValue(ClientDisplayName), true);
                // Only the element, the energy and whether an item is attached are sent; the
                // remote side rebuilds the burst from these three values instead of the gem
                // object.
                onlineArgs= new OnRemoteHeroBurstingGemArgs()
                {
                    Element = arg.Gem.Element,
                    Energy = arg.Gem.Energy,
                    HasItem =  arg.Gem.TheItem != null
                };
            }
            return PendingAction.CreateEmpty(null);
        }

        /// <summary>
        /// Mirrors the local effect through OnRemoteBurstingGem using the sent values, without
        /// rolling the chance again.
        /// </summary>
        public override void RemoteUnitUsed(System.IO.BinaryReader reader)
        {
            var arg = new OnRemoteHeroBurstingGemArgs();
            arg.Deserialize(reader);
            InGameDebugManager.Instance.Append(string.Format("Remote unit {0} energy absorb, element {1}, energy {2}, item {3}", Unit.Id, arg.Element, arg.Energy,arg.HasItem.ToString()));
            Unit.OnRemoteBurstingGem(arg.Element, arg.Energy, arg.HasItem);
            Unit.GetComponent<global::Scripts.Client.GamePlay.Battle.HeroCard>().DamageTextController.CreateBuffNotification(LanguageManager.Instance.GetTextValue(ClientDisplayName), true);
        }

        /// <summary>
        /// Fires on an ally's burst, unlike SuperCharge, which uses OnBurstingGem.
        /// </summary>
        public override AbilityTriggerType TriggerType
        {
            get { return AbilityTriggerType.OnAllyHeroBurstingGem; }
        }
    }
}
