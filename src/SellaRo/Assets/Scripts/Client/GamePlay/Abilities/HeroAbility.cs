/*
 * Base for hero abilities that adds an icon name and the ClientDisplayName localization key, which
 * BattleAbility uses for its name banner. GetDetailDescription finds a public static
 * ToDetailDescription on the config's ability type by reflection and calls it with its five
 * arguments in order. It returns an empty string when the type has no such method.
 */
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Scripts.Client.GamePlay.Battle;
using Scripts.Client.GamePlay.Hero;
using System.Collections.Generic;
using System.Reflection;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities
{
    public abstract class HeroAbility : global::Assets.Scripts.Client.GamePlay.Abilities.StatusEffect
    {
        public string IconName;
        public string ClientDisplayName;

        protected HeroAbility() { }

        public static string GetDetailDescription(HeroAbilityConfiguration config, HeroAttributes heroAttributes, List<string> abilityNames, List<global::Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.UnitBuff> buffs, bool isInFrontRow)
        {
            var descriptionMethod = config.HeroAbilityType.GetMethod("ToDetailDescription", BindingFlags.Public | BindingFlags.Static);
            return descriptionMethod == null ? string.Empty : (string)descriptionMethod.Invoke(null, new object[] { config, heroAttributes, abilityNames, buffs, isInFrontRow });
        }
    }
}
