/*
 * Turns an enum value into its DescriptionAttribute text by reflecting on the field named by the
 * value. When the field has no such attribute, it returns the name itself.
 */
using System.ComponentModel;

namespace Privotec.Util
{
    public static class EnumExtension
    {
        public static string GetDescription(this Enum enumValue)
        {
            string value = enumValue.ToString();
            var field = enumValue.GetType().GetField(value);
            object[] objs = field!.GetCustomAttributes(typeof(DescriptionAttribute), false);    //获取描述属性
            if (objs.Length == 0)    //当描述属性没有时，直接返回名称
                return value;
            // Only the first attribute is used.
            DescriptionAttribute descriptionAttribute = (DescriptionAttribute)objs[0];
            return descriptionAttribute.Description;
        }
    }
}
