/*
 * Stores one configurable ability setting as a type tag plus a boxed value, and writes and reads
 * it in a binary form. CreateDefaultConfigPropertyMap asks AbilityPropertyAttribute for an ability
 * type's tagged fields and gives each a zero, empty or false default, keyed by field name.
 * Serialize and Deserialize must stay mirror images. Each record is a 4-byte int tag followed by
 * the payload for that tag. The tag is the enum's numeric value, so reordering PropertyType
 * changes the meaning of data already written.
 */
using System;
using Common.Assets.Scripts.Common;
using Scripts.Client.GamePlay.Battle.BattleFormation;
using System.Collections.Generic;
using System.IO;
using Scripts.Client.GamePlay;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Client.GamePlay.Abilities
{
    public class AbilityProperty : IBinarySerializable
    {
        /// <summary>
        /// Implicit numbering starts at 0, so TypeInt is 0, TypeFloat is 1 and so on; these numbers
        /// are what Serialize writes as the tag.
        /// </summary>
        public enum PropertyType
        {
            TypeInt,
            TypeFloat,
            TypeString,
            TypeBuffType,
            TypeTargetType,
            TypeBuffTriggerType,
            TypeBoolean,
            TypeHeroAttributeType,
        }

        public PropertyType Type;
        /// <summary>
        /// The boxed runtime type must match Type: int for TypeInt and the enum-like tags, float
        /// for TypeFloat, string for TypeString, and bool for TypeBoolean.
        /// </summary>
        public object Value;

        public AbilityProperty()
        {

        }

        public AbilityProperty(PropertyType type, object value)
        {
            Type = type;
            Value = value;
        }

        /// <summary>
        /// Builds a default map for every field on heroAbilityType that carries
        /// AbilityPropertyAttribute. Dictionary.Add throws ArgumentException if two of those fields
        /// share a name.
        /// </summary>
        public static Dictionary<string, AbilityProperty> CreateDefaultConfigPropertyMap(Type heroAbilityType)
        {
            var map = AbilityPropertyAttribute.GetPropertyMap(heroAbilityType);

            var propertyMap = new Dictionary<string, AbilityProperty>();
            foreach (var pair in map)
            {
                var fieldInfo = pair.Key;
                var propertyType = pair.Value.ValueType;

                object value;

                switch (propertyType)
                {
                    // The enum-backed tags are stored as plain ints, so their default is 0, the
                    // same as TypeInt.
                    case AbilityProperty.PropertyType.TypeInt:
                    case AbilityProperty.PropertyType.TypeBuffType:
                    case AbilityProperty.PropertyType.TypeTargetType:
                    case AbilityProperty.PropertyType.TypeBuffTriggerType:
                    case AbilityProperty.PropertyType.TypeHeroAttributeType:
                        value = 0;
                        break;

                    case AbilityProperty.PropertyType.TypeFloat:
                        value = 0.0f;
                        break;
                    case AbilityProperty.PropertyType.TypeString:
                        value = String.Empty;
                        break;
                    case AbilityProperty.PropertyType.TypeBoolean:
                        value = false;
                        break;
                    // This is reached only if an attribute was constructed with a number outside
                    // the declared PropertyType members.
                    default:
                        throw new UnityException("Wrong Type!");
                }
                propertyMap.Add(fieldInfo.Name, new AbilityProperty(propertyType, value));
            }


            return propertyMap;
        }

        public void Serialize(BinaryWriter writer)
        {
            try
            {
                // For example, a TypeFloat property holding 1.5 is written as int 1 followed by
                // single 1.5, eight bytes in all.
                writer.Write((int) Type);
                switch (Type)
                {
                    case PropertyType.TypeInt:
                        writer.Write((int) Value);
                        break;
                    case PropertyType.TypeFloat:
                        // Convert.ToSingle accepts any convertible numeric box, such as an int or
                        // a double. The other branches unbox directly and need the exact type.
                        writer.Write(Convert.ToSingle(Value));
                        break;
                    case PropertyType.TypeString:
                        // BinaryWriter writes strings with a length prefix, and that prefix is
                        // what lets ReadString in Deserialize find the end.
                        writer.Write((string) Value);
                        break;
                    case PropertyType.TypeBuffType:
                        writer.Write((int) Value);
                        break;
                    case PropertyType.TypeTargetType:
                        writer.Write((int) Value);
                        break;
                    case PropertyType.TypeBuffTriggerType:
                        writer.Write((int) Value);
                        break;
                    case PropertyType.TypeBoolean:
                        writer.Write((bool) Value);
                        break;
                    case PropertyType.TypeHeroAttributeType:
                        writer.Write((int) Value);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception e)
            {
                // The message is logged and then rethrown unchanged, so callers still see the
                // original exception.
                Console.WriteLine(e.Message);
                throw;
            }
        }

        public void Deserialize(BinaryReader reader)
        {
            // The tag is read first and decides how many bytes follow. An unknown tag throws
            // before any payload is read, which leaves the stream positioned after the tag.
            Type = (PropertyType) reader.ReadInt32();
            switch (Type)
            {
                case PropertyType.TypeInt:
                    Value = reader.ReadInt32();
                    break;
                case PropertyType.TypeFloat:
                    Value = reader.ReadSingle();
                    break;
                case PropertyType.TypeString:
                    Value = reader.ReadString();
                    break;
                case PropertyType.TypeBuffType:
                    Value = reader.ReadInt32();
                    break;
                case PropertyType.TypeTargetType:
                    Value = reader.ReadInt32();
                    break;
                case PropertyType.TypeBuffTriggerType:
                    Value = reader.ReadInt32();
                    break;
                case PropertyType.TypeBoolean:
                    Value = reader.ReadBoolean();
                    break;
                case PropertyType.TypeHeroAttributeType:
                    Value = reader.ReadInt32();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
