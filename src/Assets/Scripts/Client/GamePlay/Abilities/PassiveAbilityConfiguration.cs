/*
 * Builds passive abilities from configuration data and moves that data over binary streams.
 * SetupAbility adds the configured ability type to a battle unit through reflection. It then
 * copies each PropertyMap entry into the field of the same name, followed by the name, icon,
 * display name and element. Serialize and Deserialize write and read the same sequence of strings,
 * then the element as an int, then a counted list of key and property pairs, so their order must
 * stay in step.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities;
using Scripts.Client.GamePlay.Battle;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Common.Assets.Scripts.Common;

namespace Assets.Scripts.Client.GamePlay.Abilities
{
    public class PassiveAbilityConfiguration : HeroAbilityConfiguration, IBinarySerializable
    {
        /// <summary>
        /// Creates the passive ability on the unit through its generic AddPassiveAbility method and applies the configured values.
        /// </summary>
        public static PassiveAbility SetupAbility(BattleUnit unit, PassiveAbilityConfiguration abilityConfig)
        {
            if (abilityConfig == null)
            {
                return null;
            }
            // AddPassiveAbility is found by name and closed over the configured type, so that type
            // decides which ability class the unit gets.
            var genericMethodInfo = typeof(BattleUnit).GetMethod("AddPassiveAbility");
            var method = genericMethodInfo.MakeGenericMethod(new Type[] { abilityConfig.HeroAbilityType });
            var result = method.Invoke(unit, null) as PassiveAbility;
            if (!abilityConfig.HeroAbilityType.IsSubclassOf(typeof(PassiveAbility)))
            {
                throw new UnityException("Wrong Type!!!!!!");
            }
            // Each key must name a public field of the ability type; otherwise GetField returns
            // null and the SetValue call on it throws.
            foreach (var key in abilityConfig.PropertyMap.Keys)
            {
                var field = abilityConfig.HeroAbilityType.GetField(key);
                field.SetValue(result, abilityConfig.PropertyMap[key].Value);
            }
            result.Name = abilityConfig.ConfigName;
            result.IconName = abilityConfig.IconName;
            result.ClientDisplayName = abilityConfig.ClientDisplayName;
            result.Element = abilityConfig.Element;
            return result;
        }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(ConfigName);
            // The type is sent as its full name and resolved back to a Type in Deserialize.
            writer.Write(HeroAbilityType.FullName);
            writer.Write(IconName);
            writer.Write(GeneralDescription);
            writer.Write(ClientDisplayName);
            writer.Write((int)Element);
            var count = PropertyMap.Keys.Count; 
            writer.Write(count);
            foreach (var key in PropertyMap.Keys)
            {
                writer.Write(key);
                PropertyMap[key].Serialize(writer);
            }
        }

        public void Deserialize(BinaryReader reader)
        {
            // Only subclasses of StatusEffect in the assembly that defines StatusEffect can be
            // resolved; an unknown name leaves HeroAbilityType null.
            var passiveAbilityAssembly = typeof(StatusEffect).Assembly;
            var abilityTypes = passiveAbilityAssembly.GetTypes().Where(type => type.IsSubclassOf(typeof(StatusEffect))).ToList();

            ConfigName = reader.ReadString();
            var abilityTypeFullName = reader.ReadString();
            HeroAbilityType = abilityTypes.FirstOrDefault(at => at.FullName == abilityTypeFullName);
            IconName = reader.ReadString();
            GeneralDescription = reader.ReadString();
            ClientDisplayName = reader.ReadString();
            Element = (StatusEffect.AbilityElement)reader.ReadInt32();

            var propertyMapCount = reader.ReadInt32();
            for (var i = 0; i < propertyMapCount; i++)
            {
                var key = reader.ReadString();
                var abilityProperty = new AbilityProperty();
                abilityProperty.Deserialize(reader);
                // Entries are added to the existing PropertyMap rather than replacing it.
                PropertyMap.Add(key, abilityProperty);
            }
        }
    }
}
