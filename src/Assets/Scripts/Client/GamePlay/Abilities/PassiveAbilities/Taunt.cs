/*
 * Taunt has no triggered effect. Its work is to attach up to two configured extra buffs to its
 * unit when it starts.
 */
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common;

namespace Assets.Scripts.Client.GamePlay.Abilities.PassiveAbilities
{
    public class Taunt : PassiveAbility
    {
        [AbilityProperty(AbilityProperty.PropertyType.TypeBuffType)]
        public UnitBuff.AvailableBuffTypes ExtraBuff1Type;
        [AbilityProperty(AbilityProperty.PropertyType.TypeFloat)]
        public float ExtraBuff1Value;

        [AbilityProperty(AbilityProperty.PropertyType.TypeBuffType)]
        public UnitBuff.AvailableBuffTypes ExtraBuff2Type;
        [AbilityProperty(AbilityProperty.PropertyType.TypeFloat)]
        public float ExtraBuff2Value;

        public Taunt()
        {
        }

        private void Start()
        {
            // Each buff slot is set up on this unit with -1 as the turn count, the same value
            // BuffAura passes for its buffs. A type of NoBuff skips that slot, so both, one or
            // neither buff may be added.
            if (ExtraBuff1Type != UnitBuff.AvailableBuffTypes.NoBuff)
            {
                UnitBuff.SetupBuff(Unit, this, ExtraBuff1Type, -1, ExtraBuff1Value);
            }
            if (ExtraBuff2Type != UnitBuff.AvailableBuffTypes.NoBuff)
            {
                UnitBuff.SetupBuff(Unit, this, ExtraBuff2Type, -1, ExtraBuff2Value);
            }
        }

        public override AbilityTriggerType TriggerType
        {
            get { return AbilityTriggerType.DontNeedToTrigger; }
        }

        /// <summary>
        /// Never triggers, sets no online args and returns an empty pending action.
        /// </summary>
        protected override PendingAction UserInternal(object args, out bool triggered, out global::Common.Assets.Scripts.Common.IBinarySerializable onlineArgs)
        {
            triggered = false;
            onlineArgs = null;
            return PendingAction.CreateEmpty(null);
        }
    }
}
