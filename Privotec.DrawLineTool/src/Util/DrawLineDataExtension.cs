using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace Flight.Base
{
    /// <summary>
    /// 绘图工具类数据格式处理
    /// </summary>
    public static partial class Extension
    {
        #region 格式化处理

        /// <summary>
        /// A double as grid text; a value a counter left unfilled (NaN, infinite or double.MaxValue)
        /// shows as <paramref name="invalid"/>.
        /// </summary>
        public static string DoubleToString(this double value, string invalid = "--")
        {
            return double.IsNaN(value) || double.IsInfinity(value) || value == double.MaxValue ? invalid : value.ToString();
        }


        /// <summary>
        /// double版，将文本转换为double数值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static double ToDouble(this string value, double defaultValue = 0)
        {
            // Parses with the current culture, so the decimal separator follows the user's locale;
            // null or bad text gives defaultValue.
            double result;
            return double.TryParse(value, out result) ? result : defaultValue;
        }
        /// <summary>
        /// int版，将文本转换为整型int数值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static int ToInt(this string value, int defaultValue = 0)
        {
            int result;
            return int.TryParse(value, out result) ? result : defaultValue;
        }
        /// <summary>
        /// long版，将文本转换为长整型long数值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static long ToLong(this string value, long defaultValue = 0)
        {
            long result;

            return long.TryParse(value, out result) ? result : defaultValue;
        }

        /// <summary>
        /// float版，实现带限定的除法
        /// </summary>
        /// <param name="dividend">被除数</param>
        /// <param name="divisor">除数</param>
        /// <param name="defaultValue">默认值，当除数为0时，返回默认值</param>
        /// <returns></returns>
        public static float Divide(this float dividend, float divisor, float defaultValue = 0)
        {
            // Exact comparison with zero; a tiny nonzero divisor still divides.
            if (divisor == 0)
            {
                return defaultValue;
            }
            else
            {
                return dividend / divisor;
            }
        }
        /// <summary>
        /// double版，实现带限定的除法
        /// </summary>
        /// <param name="dividend">被除数</param>
        /// <param name="divisor">除数</param>
        /// <param name="defaultValue">默认值，当除数为0时，返回默认值</param>
        /// <returns></returns>
        public static double Divide(this double dividend, double divisor, double defaultValue = 0)
        {
            if (divisor == 0)
            {
                return defaultValue;
            }
            else
            {
                return dividend / divisor;
            }
        }
        /// <summary>
        /// decimal版，实现带限定的除法
        /// </summary>
        /// <param name="dividend">被除数</param>
        /// <param name="divisor">除数</param>
        /// <param name="defaultValue">默认值，当除数为0时，返回默认值</param>
        /// <returns></returns>
        public static decimal Divide(this decimal dividend, decimal divisor, decimal defaultValue = 0)
        {
            if (divisor == 0)
            {
                return defaultValue;
            }
            else
            {
                return dividend / divisor;
            }
        }
        /// <summary>
        /// int版，实现带限定的除法
        /// </summary>
        /// <param name="dividend">被除数</param>
        /// <param name="divisor">除数</param>
        /// <param name="defaultValue">默认值，当除数为0时，返回默认值</param>
        /// <returns></returns>
        public static int Divide(this int dividend, int divisor, int defaultValue = 0)
        {
            if (divisor == 0)
            {
                return defaultValue;
            }
            else
            {
                // Integer division truncates toward zero: 7 / 2 gives 3.
                return dividend / divisor;
            }
        }

        /// <summary>
        /// float版，格式化百分比
        /// </summary>
        /// <param name="value">待格式化的数值</param>
        /// <param name="compare">比较大小，如value相对于pre increase，则compare=pre, value = (cur-pre)/pre </param>
        /// <param name="format">输出格式，eg.0.00</param>
        /// <returns></returns>
        public static string Format(this float value, float compare, string format)
        {
            // Only a result greater than compare gets an added "+". The "-" is added only when
            // value is below compare and still zero or more, e.g. value 0.5 with compare 1 gives
            // "-0.5"; a negative value keeps its own minus sign from ToString, so it is never
            // doubled.
            string func = string.Empty;
            if (value > compare)
            {
                func = "+";
            }
            if (value < compare && (value >= 0))
            {
                func = "-";
            }
            return func + value.ToString(format);
        }
        /// <summary>
        /// decimal版，格式化百分比
        /// </summary>
        /// <param name="value"></param>
        /// <param name="compare">比较大小，如value相对于pre increase，则compare=pre, value = (cur-pre)/pre </param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static string Format(this decimal value, decimal compare, string format)
        {
            string func = string.Empty;
            if (value > compare)
            {
                func = "+";
            }
            if (value < compare && (value >= 0))
            {
                func = "-";
            }
            return func + value.ToString(format);
        }
        /// <summary>
        /// double版，格式化百分比
        /// </summary>
        /// <param name="value"></param>
        /// <param name="compare">比较大小，如value相对于pre increase，则compare=pre, value = (cur-pre)/pre </param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static string Format(this double value, double compare, string format)
        {
            string func = string.Empty;
            if (value > compare)
            {
                func = "+";
            }
            if (value < compare && (value >= 0))
            {
                func = "-";
            }
            return func + value.ToString(format);
        }
        /// <summary>
        /// int版，格式化百分比
        /// </summary>
        /// <param name="value"></param>
        /// <param name="compare">比较大小，如value相对于pre increase，则compare=pre, value = (cur-pre)/pre </param>
        /// <returns></returns>
        public static string Format(this int value, double compare)
        {
            // Only a "+" is ever added; values at or below compare print with their own sign.
            string func = string.Empty;
            if (value > compare)
            {
                func = "+";
            }
            return func + value;
        }
        /// <summary>
        /// long版，格式化百分比
        /// </summary>
        /// <param name="value"></param>
        /// <param name="compare">比较大小，如value相对于pre increase，则compare=pre, value = (cur-pre)/pre </param>
        /// <returns></returns>
        public static string Format(this long value, double compare)
        {
            string func = string.Empty;
            if (value > compare)
            {
                func = "+";
            }
            return func + value;
        }

        /// <summary>
        /// double版，格式化百分比
        /// </summary>
        /// <param name="value"></param>
        /// <param name="formart">输出格式</param>
        /// <returns></returns>
        public static string FormatPercent(this double value, string formart = "0.00")
        {
            // Value is a ratio: 0.1234 becomes "12.34%" with the default format.
            return (value * 100).ToString(formart) + "%";
        }

        /// <summary>
        /// float版，格式化百分比
        /// </summary>
        /// <param name="value"></param>
        /// <param name="formart">输出格式</param>
        /// <returns></returns>
        public static string FormatPercent(this float value, string formart = "0.00")
        {
            return (value * 100).ToString(formart) + "%";
        }

        /// <summary>
        /// decimal版，格式化百分比
        /// </summary>
        /// <param name="value"></param>
        /// <param name="formart">输出格式</param>
        /// <returns></returns>
        public static string FormatPercent(this decimal value, string formart = "0.00")
        {
            return (value * 100).ToString(formart) + "%";
        }
        #endregion

        /// <summary>
        /// 从枚举类型获取其对应的描述信息
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static string GetEnumDescription(this Enum enumValue)
        {
            // Flags combinations or undefined numbers have no matching field, so GetField returns
            // null and the next call throws.
            string value = enumValue.ToString();
            var field = enumValue.GetType().GetField(value);
            object[] objs = field.GetCustomAttributes(typeof(DescriptionAttribute), false);    //获取描述属性
            // With no Description attribute the member name is returned, e.g. "Red".
            if (objs.Length == 0)    //当描述属性没有时，直接返回名称
                return value;
            DescriptionAttribute descriptionAttribute = (DescriptionAttribute)objs[0];
            return descriptionAttribute.Description;
        }

        /// <summary>
        /// 从枚举类型获取其对应的自定义属性
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static T GetEnumAttributes<T>(this Enum enumValue)
        {
            string value = enumValue.ToString();
            var field = enumValue.GetType().GetField(value);
            object[] objs = field.GetCustomAttributes(typeof(T), false);    //获取自定义属性
            // Missing attribute gives default(T), which is null for attribute classes.
            if (objs.Length == 0)    //当自定义属性没有时，返回默认值
                return default(T);
            return (T)objs[0];
        }

        /// <summary>
        /// A null dictionary is treated as empty and yields defaultValue. A null key still reaches
        /// TryGetValue.
        /// </summary>
        public static object GetValueOrDefault(this Dictionary<string, Object> dict, String key, Object defaultValue)
        {
            if (dict == null) return defaultValue;
            Object result;
            if (dict.TryGetValue(key, out result))
            {
                return result;
            }
            return defaultValue;
        }

        public static string SafeToString(this object obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            return obj.ToString();
        }

        /// <summary>
        /// 获取小数位数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int GetDecimalNumber(this double value)
        {
            // NaN has no digits to count, so it reports zero.
            if (double.IsNaN(value))
                return 0;
            // Counts characters after the first '.' of the current-culture text, e.g. 3.125 gives
            // 3. A culture using ',' or an exponent form such as 1E-05 gives 0, and round-trip
            // noise like 0.30000000000000004 counts every digit.
            string doubleString = value.ToString();
            var indexDot = doubleString.IndexOf('.');
            if (indexDot < 0 || indexDot >= doubleString.Length)
                return 0;
            var commaString = doubleString.Substring(indexDot);
            var length = commaString.Length;
            return System.Math.Max(0, length - 1);
        }

        /// <summary>
        /// 检验字符串能否转换为合法的double类型数据
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool ValidAsDouble(this string txt, out double value)
        {
            // Infinity parses and is accepted; only NaN is rejected here.
            if (Double.TryParse(txt, out value))
            {
                if (Double.IsNaN(value))
                {
                    return false;
                }

                return true;
            }
            else
            {
                return false;

            }
        }

        public static decimal ToDecimal(this double dValue)
        {
            decimal value;
            // Goes through the current-culture string; if parsing fails, e.g. for NaN, infinity or
            // values beyond decimal range, the result is 0.
            decimal.TryParse(dValue.ToString(), out value);
            return value;
        }
    }
}
