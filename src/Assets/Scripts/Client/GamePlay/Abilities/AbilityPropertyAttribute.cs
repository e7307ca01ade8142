/*
 * Marks public fields of an ability class as configurable and records the PropertyType of each.
 * GetPropertyMap collects the marked fields by reflection, and
 * AbilityProperty.CreateDefaultConfigPropertyMap turns them into name-keyed defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Common.Assets.Scripts.Common;

namespace Assets.Scripts.Client.GamePlay.Abilities
{
    public class AbilityPropertyAttribute : Attribute
    {
        public AbilityProperty.PropertyType ValueType;
        public AbilityPropertyAttribute(AbilityProperty.PropertyType valueType)
        {
            ValueType = valueType;
        }

        /// <summary>
        /// Type.GetFields() with no binding flags covers public instance and static fields,
        /// including inherited public ones. The attribute is looked up with inherit set to false on
        /// each field.
        /// </summary>
        public static Dictionary<FieldInfo, AbilityPropertyAttribute> GetPropertyMap(Type heroAbilityType)
        {
            //get all fields with this attribute
            var fieldInfos = heroAbilityType.GetFields()
                .MyWhere(f => f.GetCustomAttributes(typeof(AbilityPropertyAttribute), false).Length > 0)
                .MyToList();

            var map = new Dictionary<FieldInfo, AbilityPropertyAttribute>();

            foreach (var fieldInfo in fieldInfos)
            {
                // The attribute is fetched a second time here to read its ValueType. The filter
                // above guarantees at least one is present.
                var attribute = fieldInfo.GetCustomAttributes(typeof (AbilityPropertyAttribute), false).Cast<AbilityPropertyAttribute>().MyFirst();

                map.Add(fieldInfo, attribute);
            }
            return map;
        }
    }
}
