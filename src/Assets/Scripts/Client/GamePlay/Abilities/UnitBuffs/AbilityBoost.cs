/*
 * Buff that raises a unit's ability power by a whole-number percentage for a number of turns.
 * SetValue fills in the buff. Start shows the skill-damage text, the upward effect and a sound
 * when the buff begins. RefreshTurnCount replays the text and effect without the sound.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BuffInterfaces;
using SellaRo.Assets.Scripts.Client.Audio;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Battle;
using UnityEngine;

namespace Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    [UnitBuff.LinkToUnitBuff(UnitBuff.AvailableBuffTypes.AbilityBoost)]
    public class AbilityBoost : UnitBuff, IFloatArgumentBuff
    {
        public int BoostPercentage;

        private void Start()
        {
            Unit.GetComponent<HeroCard>().DamageTextController.CreateAttributeChangeText(DamageTextController.HeroAttributeChangeType.SkillDamageIncrease);
            ResourceManager.InstantiatePrefab("GamePlay", "Common/Prefabs/Buffs/FX_Upward", Unit.gameObject, Vector3.zero, Quaternion.identity);
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.GamePlayCards, "BuffGood");
        }

        public override string Name
        {
            get {  return "Ability Boost"; }
        }

        public override void OnRemoved()
        {
        }

        protected override string Description
        {
            get
            {
                return string.Format("Ability power +{0}%", BoostPercentage);
            }
        }

        public override string BuffIconName
        {
            get { return "AbilityBoost"; }
        }

        public void SetValue(float value, int lastTurns)
        {
            // The remaining and total turn counts both start at the given value.
            TurnsLeft = lastTurns;
            LastTurns = lastTurns;
            // The float is truncated to int, so 12.7 becomes 12 and the description reads "Ability
            // power +12%".
            BoostPercentage = (int)value;
        }

        public override void RefreshTurnCount()
        {
            base.RefreshTurnCount();
            Unit.GetComponent<HeroCard>().DamageTextController.CreateAttributeChangeText(DamageTextController.HeroAttributeChangeType.SkillDamageIncrease);
            ResourceManager.InstantiatePrefab("GamePlay", "Common/Prefabs/Buffs/FX_Upward", Unit.gameObject, Vector3.zero, Quaternion.identity);
        }
    }
}
