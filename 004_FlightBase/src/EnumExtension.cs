using System;
using System.ComponentModel;

namespace Flight.Base
{
    /// <summary>
    /// Enum helpers shared by the trading models.
    /// </summary>
    public static class EnumExtension
    {
        /// <summary>
        /// The text of the member's Description attribute, or the member name when it has none.
        /// </summary>
        public static string GetEnumDescription(this Enum enumValue)
        {
            string value = enumValue.ToString();
            var field = enumValue.GetType().GetField(value);
            object[] objs = field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (objs.Length == 0)
                return value;
            return ((DescriptionAttribute)objs[0]).Description;
        }
    }
}
