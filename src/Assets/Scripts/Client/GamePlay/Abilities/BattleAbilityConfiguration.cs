/*
 * Describes one battle ability as data and turns that data into a live ability on a unit. The XML
 * form keeps only the name, the ability type's short name and the per-type PropertyMap. The binary
 * form also carries the fixed fields such as energy, charge turns, element, sounds and text keys.
 * Both readers resolve the type among StatusEffect subclasses in StatusEffect's assembly.
 * SetupAbility adds the ability to a BattleUnit by reflection, copies each PropertyMap entry into
 * the same-named public field, then copies the fixed fields and sets the starting charge.
 */
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities;
using SellaRo.Assets.Scripts.Client.GamePlay.AI;
using Scripts.Client.GamePlay.Battle;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Client.GamePlay.Abilities
{
    public class BattleAbilityConfiguration : HeroAbilityConfiguration, IBinarySerializable
    {
        public int RequiredEnergy;
        public int EnergyAutoChargeEachTurn;
        public bool FullyChargedWhenStart;
        public int ChargeTurnCount;
        public bool EndTurn;
        public BattleAbility.HitSfxType HitSfxType;
        public BattleAbility.HitEffectType HitEffectType;
        public string CastSfxName;
        public string CastParticleEffectPath;
        /// <summary>
        /// Carried only by the binary format; SetupAbility does not copy it to the ability.
        /// </summary>
        public byte SkillPower;

        public BattleAbilityConfiguration()
        {
        }

        /// <summary>
        /// Works as an iterator: each child of the root becomes a config only as the caller
        /// enumerates, so parse errors surface during enumeration rather than at the call.
        /// </summary>
        public static IEnumerable<BattleAbilityConfiguration> LoadConfigurationsFromXML(XmlDocument xmlDoc)
        {
            var parentNode = xmlDoc.SelectSingleNode("HeroAbilityConfigurations");

            for (var i = 0; i < parentNode.ChildNodes.Count; i++)
            {
                var config = new BattleAbilityConfiguration();
                config.Deserialize(parentNode.ChildNodes[i] as XmlElement);
                yield return config;
            }
        }

        /// <summary>
        /// Writes a declaration, one HeroAbilityConfigurations root and each config's element in
        /// list order, then saves the document to filePath.
        /// </summary>
        public static void SaveHeroAbilityConfigurations(List<BattleAbilityConfiguration> configurations, string filePath)
        {
            var xmlDoc = new XmlDocument();
            var xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xmlDoc.AppendChild(xmlDeclaration);
            var configRootElement = xmlDoc.CreateElement("HeroAbilityConfigurations");
            xmlDoc.AppendChild(configRootElement);

            foreach (var config in configurations)
            {
                config.Serialize(xmlDoc, configRootElement);
            }

            xmlDoc.Save(filePath);
        }

        /// <summary>
        /// Produces HeroAbilityConfig with Name and AbilityType attributes and a Properties child
        /// that holds one element per PropertyMap key, named after the key. Values go out in the
        /// invariant culture so floats read back with the parser in Deserialize. With a null parent
        /// the element is returned unattached.
        /// </summary>
        public XmlElement Serialize(XmlDocument document, XmlElement parent)
        {
            var abilityConfigElement = document.CreateElement("HeroAbilityConfig");
            abilityConfigElement.SetAttribute("Name", ConfigName);
            abilityConfigElement.SetAttribute("AbilityType", HeroAbilityType.Name);

            var propertiesElement = document.CreateElement("Properties");

            abilityConfigElement.AppendChild(propertiesElement);

            foreach (var key in PropertyMap.Keys)
            {
                var propertyElement = CreatePropertyElement(document, key);
                propertyElement.SetAttribute("PropertyType", PropertyMap[key].Type.ToString());
                propertyElement.SetAttribute("Value", Convert.ToString(PropertyMap[key].Value, CultureInfo.InvariantCulture));
                propertiesElement.AppendChild(propertyElement);
            }

            if (parent != null)
            {
                parent.AppendChild(abilityConfigElement);
            }

            return abilityConfigElement;
        }

        public void Deserialize(XmlElement element)
        {
            var currentAssembly = typeof(StatusEffect).Assembly;
            var types = currentAssembly.GetTypes().MyWhere(type => type.IsSubclassOf(typeof(StatusEffect))).MyToList();
            ConfigName = element.GetAttribute("Name");
            // Looked up by short Name, unlike the binary reader's FullName. When several
            // subclasses share a name, the first one found wins.
            HeroAbilityType = types.MyFirstOrDefault(at => at.Name == element.GetAttribute("AbilityType"));

            if (HeroAbilityType == null)
            {
                throw new UnityException($"The hero ability type {element.GetAttribute("AbilityType")} is not defined!");
            }

            // Defaults for the type come first, so properties absent from the XML keep their
            // default values.
            PropertyMap = AbilityProperty.CreateDefaultConfigPropertyMap(HeroAbilityType);

            //Override default
            var propertiesElement = element.SelectSingleNode("Properties");

            for (var i = 0; i < propertiesElement.ChildNodes.Count; i++)
            {
                var xmlNode = propertiesElement.ChildNodes[i];
                var propertyType = (AbilityProperty.PropertyType)Enum.Parse(typeof(AbilityProperty.PropertyType), xmlNode.Attributes["PropertyType"].Value);

                // An entry is applied only when its element name is a known key and its stored
                // PropertyType matches the default's; otherwise the default stays.
                if (!PropertyMap.ContainsKey(xmlNode.Name) || PropertyMap[xmlNode.Name].Type != propertyType)
                {
                    //not matching, property renamed, or Type changed.
                    continue;
                }

                //should be the correct XmlNode, just override value
                object theValue;

                switch (propertyType)
                {
                    // Enum-like property types are stored as their integer values.
                    case AbilityProperty.PropertyType.TypeInt:
                    case AbilityProperty.PropertyType.TypeBuffType:
                    case AbilityProperty.PropertyType.TypeTargetType:
                    case AbilityProperty.PropertyType.TypeBuffTriggerType:
                    case AbilityProperty.PropertyType.TypeHeroAttributeType:
                        theValue = int.Parse(xmlNode.Attributes["Value"].Value);
                        break;
                    case AbilityProperty.PropertyType.TypeFloat:
                        theValue = float.Parse(xmlNode.Attributes["Value"].Value, CultureInfo.InvariantCulture);
                        break;
                    case AbilityProperty.PropertyType.TypeString:
                        theValue = xmlNode.Attributes["Value"].Value;
                        break;
                    case AbilityProperty.PropertyType.TypeBoolean:
                        theValue = bool.Parse(xmlNode.Attributes["Value"].Value);
                        break;
                    // Unknown property types set the value to null.
                    default:
                        theValue = null;
                        break;
                }

                PropertyMap[xmlNode.Name].Value = theValue;
            }
        }

        private XmlElement CreatePropertyElement(XmlDocument document, string propertyName)
        {
            var propertyElement = document.CreateElement(propertyName);
            return propertyElement;
        }

        /// <summary>
        /// Returns null for a null config. The generic AddBattleAbility is closed over the config's
        /// type and invoked on the unit; the check that follows throws for types not derived from
        /// BattleAbility.
        /// </summary>
        public static BattleAbility SetupAbility(BattleUnit unit, BattleAbilityConfiguration abilityConfig, bool isAI, int initialTurnChargePercentage = 0)
        {
            if (abilityConfig == null)
            {
                return null;
            }

            var addAbilityMethod = typeof(BattleUnit).GetMethod("AddBattleAbility");
            var closedMethod = addAbilityMethod.MakeGenericMethod(abilityConfig.HeroAbilityType);
            var ability = closedMethod.Invoke(unit, null) as BattleAbility;

            if (!abilityConfig.HeroAbilityType.IsSubclassOf(typeof(BattleAbility)))
            {
                throw new UnityException("Wrong Type!!!!!!");
            }

            //Setup the hero ability in code.
            foreach (var propertyName in abilityConfig.PropertyMap.Keys)
            {
                // Each key must name a public field on the ability type, and the stored value's
                // runtime type must fit that field.
                var field = abilityConfig.HeroAbilityType.GetField(propertyName);
                field.SetValue(ability, abilityConfig.PropertyMap[propertyName].Value);
            }

            ability.Name = abilityConfig.ConfigName;
            ability.RequiredEnergy = abilityConfig.RequiredEnergy;
            ability.EnergyAutoChargeEachTurn = abilityConfig.EnergyAutoChargeEachTurn;
            ability.FullyChargedWhenStart = abilityConfig.FullyChargedWhenStart;
            ability.ChargeTurnCount = abilityConfig.ChargeTurnCount;
            ability.Element = abilityConfig.Element;
            ability.EndTurn = abilityConfig.EndTurn;
            ability.HitSfx = abilityConfig.HitSfxType;
            ability.HitEffect = abilityConfig.HitEffectType;
            ability.CastSfxName = abilityConfig.CastSfxName;
            ability.CastParticleEffectPath = abilityConfig.CastParticleEffectPath;
            ability.IconName = abilityConfig.IconName;
            ability.ClientDisplayName = abilityConfig.ClientDisplayName;

            // Only AI units start part-charged: ChargeTurnCount 4 with initialTurnChargePercentage
            // 50 gives 2 charged turns, while player units start at zero.
            if (isAI)
            {
                ability.CurrentChargeTurns = Mathf.RoundToInt(ability.ChargeTurnCount * (initialTurnChargePercentage / 100f));
            }

            // A full start overrides that: AI abilities fill the turn count, and player abilities
            // fill energy instead.
            if (ability.FullyChargedWhenStart)
            {
                if (isAI)
                {
                    ability.CurrentChargeTurns = ability.ChargeTurnCount;
                }
                else
                {
                    ability.CurrentEnergy = ability.RequiredEnergy;
                }
            }

            return ability;
        }

        #region IBinarySerializable members

        /// <summary>
        /// The field order here is the binary format, and Deserialize reads in exactly this order,
        /// so the two must change together. Every string field must be non-null, since BinaryWriter
        /// rejects null strings.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.Write(ConfigName);
            writer.Write(HeroAbilityType.FullName);
            var propertyCount = PropertyMap.Keys.Count;

            writer.Write(propertyCount);

            foreach (var kvp in PropertyMap)
            {
                writer.Write(kvp.Key);
                kvp.Value.Serialize(writer);
            }

            writer.Write(RequiredEnergy);
            writer.Write(EnergyAutoChargeEachTurn);
            writer.Write(FullyChargedWhenStart);
            writer.Write(ChargeTurnCount);
            writer.Write((int)Element);
            writer.Write(EndTurn);
            writer.Write((int)HitSfxType);
            writer.Write((int)HitEffectType);
            writer.Write(SkillPower);
            writer.Write(CastSfxName);
            writer.Write(CastParticleEffectPath);
            writer.Write(IconName);
            writer.Write(GeneralDescription);
            writer.Write(ClientDisplayName);
        }

        public void Deserialize(BinaryReader reader)
        {
            var currentAssembly = typeof(StatusEffect).Assembly;
            var types = currentAssembly.GetTypes().MyWhere(type => type.IsSubclassOf(typeof(StatusEffect))).MyToList();
            ConfigName = reader.ReadString();

            var abilityTypeFullName = reader.ReadString();
            // Matched by FullName, the form that Serialize writes.
            HeroAbilityType = types.MyFirstOrDefault(at => at.FullName == abilityTypeFullName);

            var propertyCount = reader.ReadInt32();

            for (var i = 0; i < propertyCount; i++)
            {
                var key = reader.ReadString();
                var property = new AbilityProperty();
                property.Deserialize(reader);
                // Entries are added to the existing map, so this expects a fresh instance; a
                // repeated key throws.
                PropertyMap.Add(key, property);
            }

            RequiredEnergy = reader.ReadInt32();
            EnergyAutoChargeEachTurn = reader.ReadInt32();
            FullyChargedWhenStart = reader.ReadBoolean();
            ChargeTurnCount = reader.ReadInt32();
            Element = (StatusEffect.AbilityElement)reader.ReadInt32();
            EndTurn = reader.ReadBoolean();
            HitSfxType = (BattleAbility.HitSfxType)reader.ReadInt32();
            HitEffectType = (BattleAbility.HitEffectType)reader.ReadInt32();
            SkillPower = reader.ReadByte();
            CastSfxName = reader.ReadString();
            CastParticleEffectPath = reader.ReadString();
            IconName = reader.ReadString();
            GeneralDescription = reader.ReadString();
            ClientDisplayName = reader.ReadString();
        }

        #endregion
    }
}
