/*
 * INI-style model for indicator settings, plus the three attributes that these config models put
 * on properties. The model reads a group section, a config section with select_group, and a 默认参数
 * section as key-value strings. The attributes hold no logic. Two are plain markers, and
 * IniSectionNameAttribute only keeps the name passed to its constructor.
 */
using System;
using System.Collections.Generic;

namespace Flight.Base
{
    public class IndicatorGroupSection
    {
        [IniSectionName("默认参数")]
        public string DefaultParams
        {
            get; set;
        }
    }

    public class IndicatorConfigSelectSection
    {

        public string select_group
        {
            get; set;
        }
    }

    public class IndicatorConfigIniModel
    {
        public IndicatorGroupSection group { get; set; }

        public IndicatorConfigSelectSection config { get; set; }

        [IniSectionName("默认参数")]
        public Dictionary<string, string> DefaultParams
        {
            // Unlike the other dictionary properties in these models, this one has no initializer
            // and is null until set.
            get; set;
        }


    }

    /// <summary>
    /// 声明该属性为IniGlobalProperties，在删除未知节时会参考该属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IniGlobalPropertiesAttribute : Attribute
    {
    }
    [AttributeUsage(AttributeTargets.Property)]
    public class IniRemainingSectionsAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class IniSectionNameAttribute : Attribute
    {
        public string Name
        {

            get;
        }
        /// <summary>
        /// Name is read-only, so the value given here is fixed for the attribute's lifetime.
        /// </summary>
        public IniSectionNameAttribute(string name)
        {
            Name = name;
        }
    }
}
