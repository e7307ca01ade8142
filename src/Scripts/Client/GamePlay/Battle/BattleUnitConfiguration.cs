/*
 * Holds one battle unit's stats (level, health, speed, five elemental attack and five elemental
 * defense values, a major element and three ability config names) and writes lists of them to XML.
 * Two static dictionaries serve as lookup tables, one keyed by config name and one grouping
 * configs by unit type name, and the static getters read from them. SaveConfigurations builds a
 * document with a UTF-8 declaration and a BattleUnitConfigurations root, then calls Serialize on
 * each config. Serialize emits one BattleUnitConfig element whose Properties child holds one text
 * element per stat, each built by CreatePropertyElement.
 */
using System;
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using System.Xml;

namespace Scripts.Client.GamePlay.Battle
{
	public class BattleUnitConfiguration
	{
		/// <summary>
		/// Only its Name is written by Serialize, so a null value makes Serialize throw before
		/// anything is appended.
		/// </summary>
		public Type BattleUnitType;
		public int AttackValueGold;
		public int AttackValueWood;
		public int AttackValueWater;
		public int AttackValueFire;
		public int AttackValueEarth;
		public int DefenseValueGold;
		public int DefenseValueWood;
		public int DefenseValueWater;
		public int DefenseValueFire;
		public int DefenseValueEarth;
		public int Level;
		public int MaxHealth;
		public GlobalCommon.GemElement MajorElement;
		public int Speed;
		public string NormalAbilityConfigName;
		public string PowerAbilityConfigName;
		public string SuperAbilityConfigName;
		private static Dictionary<string, BattleUnitConfiguration> AllConfigs =
			new Dictionary<string, BattleUnitConfiguration> ();

		/// <summary>
		/// Maps a unit type name to every config for that type.
		/// </summary>
		private static Dictionary<string, List<BattleUnitConfiguration>> ConfigsGroupByUnitType
			= new Dictionary<string, List<BattleUnitConfiguration>> ();

		/// <summary>
		/// An unknown name returns null rather than throwing.
		/// </summary>
		public static BattleUnitConfiguration GetConfig (string configName)
		{
			if (AllConfigs.ContainsKey (configName))
				return AllConfigs [configName];
			return null;
		}

		/// <summary>
		/// An unknown type gives a fresh empty list, but a known type returns the stored list
		/// itself, so a caller that changes it changes the table.
		/// </summary>
		public static List<BattleUnitConfiguration> GetConfigs (string battleUnitTypeName)
		{
			if (!ConfigsGroupByUnitType.ContainsKey (battleUnitTypeName))
				return new List<BattleUnitConfiguration> ();
			return ConfigsGroupByUnitType [battleUnitTypeName];
		}

		public static List<string> GetAvailableBattleUnitTypes ()
		{
			return ConfigsGroupByUnitType.Keys.MyToList ();
		}

        public XmlElement Serialize (XmlDocument document, XmlElement parent)
		{
			XmlElement battleUnitElement = document.CreateElement ("BattleUnitConfig");
			// Type and level are attributes, while every other stat goes into the Properties child
			// as element text.
			battleUnitElement.SetAttribute ("BattleUnitType", BattleUnitType.Name);
			battleUnitElement.SetAttribute ("Level", Level.ToString ());
			XmlElement battleUnitPropertiesElement = document.CreateElement ("Properties");
			battleUnitElement.AppendChild (battleUnitPropertiesElement);
			battleUnitPropertiesElement.AppendChild (CreatePropertyElement (document, "MaxHealth", MaxHealth.ToString ()));
			battleUnitPropertiesElement.AppendChild (CreatePropertyElement (document, "MajorElement", MajorElement.ToString ()));
			battleUnitPropertiesElement.AppendChild (CreatePropertyElement (document, "Speed", Speed.ToString ()));
			battleUnitPropertiesElement.AppendChild (CreatePropertyElement (document, "AttackValueGold", AttackValueGold.ToString ()));
			battleUnitPropertiesElement.AppendChild (CreatePropertyElement (document, "AttackValueWood", AttackValueWood.ToString ()));
			battleUnitPropertiesElement.AppendChild (CreatePropertyElement (document, "AttackValueWater", AttackValueWater.ToString ()));
			battleUnitPropertiesElement.AppendChild (CreatePropertyElement (document, "AttackValueFire", AttackValueFire.ToString ()));
			battleUnitPropertiesElement.AppendChild (CreatePropertyElement (document, "AttackValueEarth", AttackValueEarth.ToString ()));
			battleUnitPropertiesElement.AppendChild (CreatePropertyElement (document, "DefenseValueGold", DefenseValueGold.ToString ()));
			battleUnitPropertiesElement.AppendChild (CreatePropertyElement (document, "DefenseValueWood", DefenseValueWood.ToString ()));
			battleUnitPropertiesElement.AppendChild (CreatePropertyElement (document, "DefenseValueWater", DefenseValueWater.ToString ()));
			battleUnitPropertiesElement.AppendChild (CreatePropertyElement (document, "DefenseValueFire", DefenseValueFire.ToString ()));
			battleUnitPropertiesElement.AppendChild (CreatePropertyElement (document, "DefenseValueEarth", DefenseValueEarth.ToString ()));
			// The element names for the three abilities drop the ConfigName suffix used by the
			// fields.
			battleUnitPropertiesElement.AppendChild (CreatePropertyElement (document, "NormalAbility", NormalAbilityConfigName));
			battleUnitPropertiesElement.AppendChild (CreatePropertyElement (document, "PowerAbility", PowerAbilityConfigName));
			battleUnitPropertiesElement.AppendChild (CreatePropertyElement (document, "SuperAbility", SuperAbilityConfigName));
			// With a null parent the element still belongs to the document but stays detached, and
			// only the return value holds it.
			if (parent != null)
				parent.AppendChild (battleUnitElement);
			return battleUnitElement;
		}

		public static void SaveConfigurations (List<BattleUnitConfiguration> configurations,string filePath)
		{
			XmlDocument doc = new XmlDocument ();
			XmlDeclaration xmldecl = doc.CreateXmlDeclaration ("1.0", "UTF-8", null);
			doc.AppendChild (xmldecl);
			XmlElement levelsConfigRoot = doc.CreateElement ("BattleUnitConfigurations");
			doc.AppendChild (levelsConfigRoot);

			foreach (var config in configurations) {
				// Each call appends its element under the root, so entries keep the list order,
				// and an empty list saves a root with no children.
				config.Serialize (doc, levelsConfigRoot);
			}

			doc.Save (filePath);
		}

		public static string GetConfigName (string battleUnitTypeName, int level)
		{
			// For example, "Knight" and 3 give "Knight Level 3".
			return battleUnitTypeName + " Level " + level;
		}

		private XmlElement CreatePropertyElement (XmlDocument document, string propertyName, string propertyValue)
		{
			// The property name becomes the element's tag, so it must be a valid XML name.
			XmlElement propertyElement = document.CreateElement (propertyName);
			propertyElement.InnerText = propertyValue;
			return propertyElement;
		}
	}
}
