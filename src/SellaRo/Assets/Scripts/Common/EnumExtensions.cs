using System;

namespace SellaRo.Assets.Scripts.Common
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Returns the attribute of type T put on this enum member, or null when the member has none.
        /// </summary>
        public static T GetAttributeOfType<T>(this Enum enumValue) where T : Attribute
        {
            var member = enumValue.GetType().GetField(enumValue.ToString());
            if (member == null)
            {
                return null;
            }
            var attributes = member.GetCustomAttributes(typeof(T), false);
            return attributes.Length > 0 ? (T)attributes[0] : null;
        }
    }
}
