/*
 * Holds the display settings for one table column: which protocol field it shows, its width,
 * alignment, type, colour, visibility, style and decimal places. It is a plain mutable object, and
 * nothing here checks the values.
 */
namespace Jalsavan.Sdk
{
    using System.Windows;
    using Privotec.Core;
    using Privotec.UI;
    using Flight.Base;
    public class ColumnConfig
    {
        /// <summary>
        /// 对应的协议字段ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// Defaults to false, so a column stays read-only unless a configuration turns editing on.
        /// </summary>
        public bool CanEdit { get; set; } = false;
        public string Name { get; set; }
        /// <summary>
        /// 序号是原始序号，没有重新根据表格配置排序的
        /// </summary>
        public int SequenceNumber { get; set; } = -1;
        /// <summary>
        /// 列宽
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 文本水平停靠方向
        /// </summary>
        public HorizontalAlignment Horizontal = HorizontalAlignment.Right;
        /// <summary>
        /// 列类型
        /// </summary>
        public ColumnType ColumnType { get; set; }
        /// <summary>
        /// These three fields have no initializer, so they keep their enum default until they are
        /// set.
        /// </summary>
        public ColumnColorType ColorType;
        public Visibility Visibility;
        public ColumnStyleType ColumnStyle;
        /// <summary>
        /// 保留小数点
        /// </summary>
        public int DecimalPlaces { get; set; } = 3;
    }
}
