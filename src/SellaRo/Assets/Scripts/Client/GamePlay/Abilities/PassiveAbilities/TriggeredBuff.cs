/*
 * Passive ability that applies a configured unit buff when a chosen trigger occurs, gated by a
 * percentage chance. The trigger type, threshold, buff type, value, turn count and chance are
 * public fields marked as ability properties, which PassiveAbilityConfiguration.SetupAbility fills
 * by field name. UserInternal rolls the chance and applies the buff for the local side.
 * RemoteUnitUsed applies the buff without a roll for a unit controlled elsewhere. Trigger types
 * not handled in either switch do nothing and report not triggered.
 */
using Assets.Scripts.Client.GamePlay.Abilities;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.GamePlay.Battle;
using SmartLocalization;
using System.IO;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities
{
    public class TriggeredBuff : PassiveAbility
    {
        private const float NotificationDelaySecond = 0.3f;

        [AbilityProperty(AbilityProperty.PropertyType.TypeBuffTriggerType)]
        public AbilityTriggerType BuffTriggerType;
        
        /// <summary>
        /// Threshold in whole percent for the two HP-based triggers, so 30 means 0.3 on the health
        /// scale; other triggers ignore it.
        /// </summary>
        [AbilityProperty(AbilityProperty.PropertyType.TypeInt)]
        public int BuffTriggerTypeValue;

        [AbilityProperty(AbilityProperty.PropertyType.TypeBuffType)]
        public UnitBuff.AvailableBuffTypes BuffType;

        [AbilityProperty(AbilityProperty.PropertyType.TypeFloat)]
        public float BuffValue = 1;

        [AbilityProperty(AbilityProperty.PropertyType.TypeInt)]
        public int BuffTurnCount = 1;

        /// <summary>
        /// Passed to Random.IsTrigger on every trigger check; 100 by default.
        /// </summary>
        [AbilityProperty(AbilityProperty.PropertyType.TypeInt)]
        public int BuffTriggeredChancePercentage = 100;

        /// <summary>
        /// Makes the HpDownToPercentage trigger fire at most once per ability instance.
        /// </summary>
        private bool _alreadyUsed;

        protected override PendingAction UserInternal(object args, out bool triggered, out IBinarySerializable onlineArgs)
        {
            // RemoteUnitUsed does not read its reader, so an empty payload is enough for every
            // trigger.
            onlineArgs = new OnlinePassiveAbilityTriggeredEmptyArgs();
            triggered = false;
            switch (TriggerType)
            {
                case AbilityTriggerType.OnKillEnemy:
                case AbilityTriggerType.OnTeammateDie:
                    // Kill and teammate-death triggers pass null as the buff's source, while the
                    // other local branches pass this ability.
                    triggered = Random.IsTrigger(BuffTriggeredChancePercentage);
                    if (triggered == true)
                    {
                        CreateBuffTriggeredNotification();
                        UnitBuff.SetupBuff(Unit, null, BuffType, BuffTurnCount, BuffValue);
                    }
                    break;
                case AbilityTriggerType.OnGotHit:
                    triggered = Random.IsTrigger(BuffTriggeredChancePercentage);
                    if (triggered == true)
                    {
                        CreateBuffTriggeredNotification();
                        UnitBuff.SetupBuff(Unit, this, BuffType, BuffTurnCount, BuffValue);
                    }
                    break;
                case AbilityTriggerType.HpDownToPercentage:
                    // The as cast yields null for any other argument type, and reading its fields
                    // would then throw.
                    OnHpDownToPercentageArgs HpDownArg = args as OnHpDownToPercentageArgs;
                    float TargetPercentage = BuffTriggerTypeValue / 100f;
                    // Fires only on the check that crosses the threshold. With
                    // BuffTriggerTypeValue 50 the target is 0.5, so a drop from 0.6 to 0.4
                    // qualifies, while a drop from 0.45 to 0.3 does not because health was already
                    // below.
                    triggered = !_alreadyUsed && 
                       HpDownArg.CurrentHpPercentage < TargetPercentage && 
                       HpDownArg.OriginalHpPercentage >= TargetPercentage && 
                       Random.IsTrigger(BuffTriggeredChancePercentage);
                    if (triggered == true)
                    {
                        _alreadyUsed = true;
                        CreateBuffTriggeredNotification();
                        UnitBuff.SetupBuff(Unit, this, BuffType, BuffTurnCount, BuffValue);
                    }
                    break;
                case AbilityTriggerType.BeforeTurnStartsAndHpBelowPercentage:
                    OnHpDownToPercentageArgs HpBelowArg = args as OnHpDownToPercentageArgs;
                    float HpBelowTargetPercentage = BuffTriggerTypeValue / 100f;
                    // There is no crossing check or once-only flag, so this can fire on every
                    // qualifying call while health stays under the threshold, and it shows no
                    // notification.
                    triggered = HpBelowArg.CurrentHpPercentage < HpBelowTargetPercentage &&
                       Random.IsTrigger(BuffTriggeredChancePercentage);
                    if (triggered == true)
                    {
                        UnitBuff.SetupBuff(Unit, this, BuffType, BuffTurnCount, BuffValue);
                    }
                    break;
                // Before the battle only the buff is applied, with no notification text.
                case AbilityTriggerType.BeforeBattleStarts:
                    triggered = Random.IsTrigger(BuffTriggeredChancePercentage);
                    if (triggered == true)
                    {
                        UnitBuff.SetupBuff(Unit, null, BuffType, BuffTurnCount, BuffValue);
                    }
                    break;
                default:
                    break;
            }
            return PendingAction.CreateEmpty(null);
        }

        /// <summary>
        /// Decides whether the localized ClientDisplayName is shown as a buff: the listed helpful
        /// types are, while the listed harmful types and any unlisted type are not.
        /// </summary>
        private void CreateBuffTriggeredNotification()
        {
            bool IsBuff = false;

            switch (this.BuffType)
            {
                case UnitBuff.AvailableBuffTypes.Burning:
                case UnitBuff.AvailableBuffTypes.Bleeding:
                case UnitBuff.AvailableBuffTypes.Poisoned:
                case UnitBuff.AvailableBuffTypes.Frozen:
                case UnitBuff.AvailableBuffTypes.Slow:
                case UnitBuff.AvailableBuffTypes.Dazed:
                case UnitBuff.AvailableBuffTypes.DrainEnergy:
                case UnitBuff.AvailableBuffTypes.Silent:
                case UnitBuff.AvailableBuffTypes.EnergyJam:
                    {
                        IsBuff = false;
                        break;
                    }
                case UnitBuff.AvailableBuffTypes.Haste:
                case UnitBuff.AvailableBuffTypes.AttackEnhance:
                case UnitBuff.AvailableBuffTypes.AbilityBoost:
                case UnitBuff.AvailableBuffTypes.ResistToAllElements:
                case UnitBuff.AvailableBuffTypes.CriticalHitChance:
                case UnitBuff.AvailableBuffTypes.Regeneration:
                case UnitBuff.AvailableBuffTypes.EnergyRegeneration:
                case UnitBuff.AvailableBuffTypes.Taunt:
                    {
                        IsBuff = true;
                        break;
                    }
                default:
                    break;
            }

            Unit.GetComponent<HeroCard>().DamageTextController.CreateBuffNotification(LanguageManager.Instance.GetTextValue(this.ClientDisplayName), IsBuff);
        }

        /// <summary>
        /// Mirrors UserInternal for a unit on another client, but without the chance roll or the
        /// notification.
        /// </summary>
        public override void RemoteUnitUsed(BinaryReader reader)
        {
            switch (TriggerType)
            {
                case AbilityTriggerType.OnGotHit:
                case AbilityTriggerType.OnKillEnemy:
                case AbilityTriggerType.OnTeammateDie:
                    UnitBuff.SetupBuff(Unit, this, BuffType, BuffTurnCount, BuffValue);
                    break;
                case AbilityTriggerType.HpDownToPercentage:
                    // Setting the flag here keeps the once-only rule for this ability on this
                    // client as well.
                    _alreadyUsed = true;
                    UnitBuff.SetupBuff(Unit, this, BuffType, BuffTurnCount, BuffValue);
                    break;
                case AbilityTriggerType.BeforeTurnStartsAndHpBelowPercentage:
                    UnitBuff.SetupBuff(Unit, this, BuffType, BuffTurnCount, BuffValue);
                    break;
                case AbilityTriggerType.BeforeBattleStarts:
                    UnitBuff.SetupBuff(Unit, this, BuffType, BuffTurnCount, BuffValue);
                    break;
                default:
                    break;
            }
        }

        public override AbilityTriggerType TriggerType
        {
            get { return BuffTriggerType; }
        }
    }
}
