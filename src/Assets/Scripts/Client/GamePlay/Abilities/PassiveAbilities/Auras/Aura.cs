/*
 * Aura is the base for passive abilities that, once used, put an effect on each unit in the turn
 * order that a subclass selects, and remember what each application returned so it can be undone.
 * Use walks the units from the turn manager and asks ShouldApplyTo, then ApplyTo, storing the
 * result in EffectedTargets. Deapply later receives that same stored result. Effects are undone
 * when the component is destroyed, or when DeactivateAuraTarget is called with the unit that owns
 * the auras.
 */
using System.Collections.Generic;
using System.Linq;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;

namespace Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities.Auras
{
    public abstract class Aura : PassiveAbility
    {
        //target => args;
        public Dictionary<BattleUnit, object> EffectedTargets = new Dictionary<BattleUnit, object>();

        /// <summary>
        /// Set by the first Use call, after which Use returns at once, so only units present in
        /// that first pass are reached; clearing EffectedTargets does not reset it.
        /// </summary>
        private bool _used;
        public override PendingAction Use(object args)
        {
            if (_used) return PendingAction.CreateEmpty(null);
            _used = true;
            foreach (var unit in GamePlayContext.Instance.TurnManager.GetUnits())
            {
                // Skips units that already hold this aura's effect, so a target never gets it
                // twice.
                if (EffectedTargets.Keys.Contains(unit)) continue;
                if (!ShouldApplyTo(unit)) continue;
                var arg = ApplyTo(unit);
                EffectedTargets.Add(unit, arg);
            }

            return PendingAction.CreateEmpty(null);
        }

        public override AbilityTriggerType TriggerType { get { return AbilityTriggerType.DontNeedToTrigger; } }

        protected override PendingAction UserInternal(object args, out bool triggered, out global::Common.Assets.Scripts.Common.IBinarySerializable onlineArgs)
        {
            triggered = false;
            onlineArgs = null;
            return PendingAction.CreateEmpty(null);
        }

        private void OnDestroy()
        {
            // Undoes each recorded effect with the value ApplyTo returned for it, then empties the
            // map.
            foreach (var kvp in EffectedTargets)
            {
                Deapply(kvp.Key, kvp.Value);
            }
            EffectedTargets.Clear();
        }

        public abstract object ApplyTo(BattleUnit unit);
        public abstract void Deapply(BattleUnit unit, object args);
        public abstract bool ShouldApplyTo(BattleUnit unit);

        public static void ActivateAuras(BattleUnit unit)
        {
            foreach (var ability in unit.Abilities)
            {
                if (ability is Aura)
                {
                    (ability as Aura).Use(null);
                }
            }
        }

        /// <summary>
        /// Takes the aura owner, not a target: for each aura on that unit it removes the effect
        /// from all targets. Since _used stays set, a later Use will not reapply it.
        /// </summary>
        public static void DeactivateAuraTarget(BattleUnit unit)
        {
            foreach (var ability in unit.Abilities)
            {
                if (ability is Aura)
                {
                    var source = ability as Aura;
                    foreach (var targetKvp in source.EffectedTargets)
                    {
                        source.Deapply(targetKvp.Key, targetKvp.Value);
                    }

                    source.EffectedTargets.Clear();
                }
            }
        }
    }
}
