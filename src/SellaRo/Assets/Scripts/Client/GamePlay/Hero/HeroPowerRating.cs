/*
 * Turns hero attributes and skill powers into one integer power score. Damage and health ratings
 * are added together, then raised by the sum of the skill powers as a percentage. For example, a
 * sum of 20 multiplies the total by 1.2.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Hero
{
    using global::Scripts.Client.GamePlay.Hero;

    public class HeroPowerRating
    {
        private const float AverageBurstGemEachTurn = 5.5f;
        private const float AverageSurvivalTurnCount = 5.5f;

        private const float StandardStartupMajorAttack = 15f;
        private const float StandardMinorAttackMultiplier = 0.8f;
        private const float StandardStartupCriticalChance = 10f/100f;
        private const float StandarcSpeed = 30f;

        private const float StartupDamageRating = 50f;
        private const float StartupHealthRating = 50f;

        private const float DamageCoefficient = 3.4013605f;
        private const float HealthCoefficient = 0.112441674f;

        public HeroPowerRating()
        {
        }

        public static int GetPowerRating(HeroAttributes heroAttributes, List<int> skillPowers)
        {
            // Critical hit chance is a percentage here. With the standard values (major attack 15,
            // secondary 12, crit 10, speed 30), the result is (10 + 4) × 1.05 × 1 × 3.4013605,
            // which is about 50.
            float damage = (heroAttributes.MajorAttack*2.0f/3f + heroAttributes.SecondaryAttack/3f)*(1f + 0.5f*heroAttributes.CriticalHitChance/100f)*
                            (heroAttributes.Speed/StandarcSpeed)*DamageCoefficient;

            float health = heroAttributes.MaxHealth*HealthCoefficient;
            return Mathf.RoundToInt((damage + health)*(1f + skillPowers.Sum()/100f));
        }
    }
}
