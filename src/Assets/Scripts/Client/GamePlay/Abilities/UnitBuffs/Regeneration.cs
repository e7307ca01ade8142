/*
 * Wood-element buff that derives from GainHPEachTurnBeforeActionBuff and stores its heal amount as
 * GainHPPercentage. The LinkToUnitBuff attribute registers it under Regeneration, so
 * UnitBuff.SetupBuff can create it by enum value and then call SetValue.
 */
using UnityEngine;

namespace Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs {
    using global::Common.Assets.Scripts.Common;

    using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;

    using GemElement = global::Common.Assets.Scripts.Common.GlobalCommon.GemElement;

    [UnitBuff.LinkToUnitBuff(UnitBuff.AvailableBuffTypes.Regeneration)]
	public class Regeneration : GainHPEachTurnBeforeActionBuff, IFloatArgumentBuff
    {
        public override GemElement GemElement
        {
            get
            {
                return GemElement.Wood;
            }
        }

        public override string Name
        {
            get
            {
                return "Regeneration";
            }
        }

        public override string EffectPrefabPath
        {
            get
            {
                return "Common/Prefabs/Abilities/Heal";
            }
        }

        protected override string Description
        {
            get
            {
                // F1 prints the percentage with one decimal, so 10 shows as "10.0%".
                return string.Format("Regenerate {0:F1}% HP each turn before action.", GainHPPercentage);
            }
        }

        public override string BuffIconName
        {
            get
            {
                return "Regeneration";
            }
        }
        /// <summary>
        /// Only clears the EffectPrefab reference when Kill removes the buff.
        /// </summary>
        public override void OnRemoved() {
            EffectPrefab = null;
        }

        /// <summary>
        /// lastTurns 0 kills the buff at once, because LastTurns is still 0 when TurnsLeft is set.
        /// -1 makes it permanent.
        /// </summary>
        public void SetValue(float value, int lastTurns)
        {
            TurnsLeft = lastTurns;
            LastTurns = lastTurns;
            GainHPPercentage = value;
        }
	}
}
