/*
 * Holds the data shared by ability configurations: a name, the concrete ability type, display and
 * icon strings, an element, and a per-type PropertyMap. PropertyMap is keyed by field name and
 * starts empty for each instance.
 */
using Assets.Scripts.Client.GamePlay.Abilities;
using System;
using System.Collections.Generic;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities
{
    public abstract class HeroAbilityConfiguration
    {
        #region Constants

        public const string NoAbility = "NoAbility";

        #endregion

        public string ConfigName;
        public Type HeroAbilityType;
        public string IconName;
        public string GeneralDescription;
        public string ClientDisplayName;
        public StatusEffect.AbilityElement Element;

        public Dictionary<string, AbilityProperty> PropertyMap = new Dictionary<string, AbilityProperty>();

        protected HeroAbilityConfiguration() { }
    }
}
