/*
 * Extension helpers for filling observable collections, flattening an object's public properties
 * into a string map, and adding a key-value pair to a dictionary.
 */
using Privotec.Core.Protocols;
using Privotec.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Privotec.Util;
namespace Jalsavan.Sdk
{
    /// <summary>
    /// 扩展方法
    /// </summary>
    public static class Extension
    {
        /// <summary>
        /// 为List添加节点
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <param name="list"></param>
        /// <param name="isClear"></param>
        public static void AddListItems<T>(this ObservableCollection<T> collection, List<T> list, bool isClear = false)
        {
            // 需要清空时，先清空
            if (isClear)
            {
                collection.Clear();
            }

            // 添加列表中的元素
            foreach (var item in list)
            {
                // Items are added one at a time, so a bound view gets one change notification per
                // item; with isClear true the collection ends up holding exactly the list's items,
                // in order.
                collection.Add(item);
            }
        }


        /// <summary>
        /// Maps each public instance property name to text. Simple values use ToString, null stays
        /// null, and anything else becomes JSON through JsonHelper. For example, Count 3 and a list
        /// property Tags give "3" and the list's JSON. A null object gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, string> ToDictionary(this object obj)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            if (obj == null)
            {
                return dictionary;
            }

            PropertyInfo[] properties = obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (PropertyInfo property in properties)
            {
                var v = property.GetValue(obj);

                if (IsComplexObject(v))
                {
                    dictionary[property.Name] = JsonHelper.SerializeObjectByModel(v);
                }
                else
                {
                    dictionary[property.Name] = v?.ToString();
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Primitives, strings, enums, decimals and DateTime count as simple; any other non-null
        /// value, including a struct such as Guid, is treated as complex.
        /// </summary>
        private static bool IsComplexObject(object value)
        {
            if (value == null)
                return false;

            var type = value.GetType();
            return !type.IsPrimitive &&
                   type != typeof(string) &&
                   !(value is Enum) &&
                   !(value is decimal) &&
                   !(value is DateTime);
        }

        /// <summary>
        /// 添加KeyValue
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <param name="dic"></param>
        /// <param name="kvp"></param>
        public static void AddKvp<T1, T2>(this Dictionary<T1, T2> dic, KeyValuePair<T1, T2> kvp)
        {
            // A null dictionary is ignored silently, while a key that is already present makes
            // Dictionary.Add throw ArgumentException.
            if (dic == null)
            {
                return;
            }


            dic.Add(kvp.Key, kvp.Value);
        }
    }
}
