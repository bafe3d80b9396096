using System;

namespace Privotec.Interface
{
    /// <summary>
    /// Data kind of a grid cell, which drives its formatting.
    /// </summary>
    public enum CellValueFormat
    {
        /// <summary>
        /// 普通数据
        /// </summary>
        Text,

        /// <summary>
        /// 数字数据
        /// </summary>
        Number,

        /// <summary>
        /// 日期时间格式的数据
        /// </summary>
        DateTime,

        /// <summary>
        /// 图形无素的数据
        /// </summary>
        UIElement,

        /// <summary>
        /// 为空
        /// </summary>
        None
    }
}
