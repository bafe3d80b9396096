using System.Collections.Generic;

namespace Flight.Base
{
    /// <summary>
    /// Saved layout of one data grid: column widths by key, column order, and the sort column.
    /// </summary>
    public class DatagridConfig
    {
        /// <summary>
        /// 每列列宽
        /// </summary>
        public Dictionary<string, double> ColumnWidths { get; set; } = new Dictionary<string, double>();

        /// <summary>
        ///每列顺序
        /// </summary>
        public List<string> ColumnOrder { get; set; } = new List<string>();

        /// <summary>
        /// 升序头
        /// </summary>
        public string SortHead { get; set; }

        /// <summary>
        /// 升序绑定属性
        /// </summary>
        public string SortMemberPath { get; set; }

        /// <summary>
        /// 是否升序
        /// </summary>
        public bool IsDescending { get; set; }
    }
}
