using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// 表格View层支撑接口
    /// </summary>
    public interface ISecurityGridViewInterface
    {
        /// <summary>
        /// 冻结列数量
        /// </summary>
        int FrozenColumnCount
        {
            get;
            set;
        }




        /// <summary>
        /// 表格列是否可调整宽度
        /// </summary>
        bool ColumnWidthChangeable
        {
            get;
            set;
        }

        /// <summary>
        /// 列顺序是否可以拖动调整
        /// </summary>
        bool ColumnDraggable
        {
            get;
            set;
        }

        /// <summary>
        /// 表头是否隐藏
        /// </summary>
        bool GridHeaderIsHide
        {
            get;
            set;
        }

        /// <summary>
        /// 设置表格列顺序信息
        /// </summary>
        /// <param name="headerFields">列顺序集合</param>
        /// <param name="needSave">是否需要持久化保存-变化后的排序信息</param>
        /// <param name="isUpdate">是否请求数据-内部请求数据时设置为TRUE</param>
        void SetGridColumnHeader(List<Field> headerFields, bool needSave, bool isUpdate);

        /// <summary>
        /// 绘制表格之间的线条
        /// </summary>
        bool IsDrawGridHeaderLines
        {
            get;
            set;
        }
        /// <summary>
        /// 绘制表格数据之间的线条（只有表格关闭了交替行表头才能生效）
        /// </summary>
        bool IsDrawGridDataLines
        {
            get;
            set;
        }

        /// <summary>
        /// 表头高度
        /// </summary>
        int GridHeaderHeight
        {
            get;
            set;
        }

        /// <summary>
        /// 表格行高
        /// </summary>
        double RowHeight
        {
            get;
            set;
        }

        //
        // 摘要:
        //     表格是否可以排序
        bool ColumnSortable
        {
            get;
            set;
        }

        /// <summary>
        /// All rows, not only the visible ones.
        /// </summary>
        int AllRowsCount
        {
            get;
        }

        bool RowDraggable
        {
            get;
            set;
        }
    }
}
