using System.Collections.Generic;
using System.Windows;
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// 表格外部数据提供器接口
    /// </summary>
    public interface IPaintGridOuterDataProvider
    {
        /// <summary>
        /// 待显示数据行数
        /// </summary>
        int RowCount
        {
            get;
            set;
        }
        
        /// <summary>
        /// 表头高度
        /// </summary>
        int HeaderHeight
        {
            get;
        }
        
        /// <summary>
        /// 数据行高
        /// </summary>
        double RowHeight
        {
            get;
        }

        /// <summary>
        /// 显示开始数据行下标
        /// </summary>
        int OrderBegin
        {
            get;
            set;
        }
    
        /// <summary>
        /// 竖向滚动条下拉时，数据更新距离
        /// </summary>
        int StepCount
        {
            get;
            set;
        }

        /// <summary>
        /// 数据总行数
        /// </summary>
        int TotalCount
        {
            get;
            set;
        }

        /// <summary>
        /// 表格横包条偏移位置
        /// </summary>
        double HorizontalOffset
        {
            get;
            set;
        }

        /// <summary>
        /// 本地排序用的字段（目前的行情接口没有本地化字段数据缓存）
        /// </summary>
        List<Field> LocalSortFields
        {
            get;
        }

        /// <summary>
        /// 排序列标题
        /// </summary>
        Field SortField
        {
            get;
            set;
        }
        
        /// <summary>
        /// 排序方式
        /// </summary>
        SortOrder SortOrderType
        {
            get;
            set;
        }

        /// <summary>
        /// 默认排序列标题（在切换商品时，列表保持该排序列排序则为FALSE）
        /// </summary>
        Field DefaultSortField
        {
            get;
        }

        /// <summary>
        /// 默认排序方式（在切换商品时，列表保持该排序方式排序则为FALSE）
        /// </summary>
        SortOrder DefaultSortOrderType
        {
            get;
        }

        /// <summary>
        /// 数据区显示的列集合
        /// </summary>
        List<Field> HeaderOrderedColumns
        {
            get;
            set;
        }
        
        /// <summary>
        /// 选中的所有标的对象
        /// </summary>
        List<Security> SelectedSecurities
        {
            get;
            set;
        }

        /// <summary>
        /// 表格画出所有行数据的顺序集合
        /// </summary>
        List<Security> DisplayedDataOrder
        {
            get;
            set;
        }

        /// <summary>
        /// 表头绘制区域
        /// </summary>
        Dictionary<Field, Rect> HeadersDrawArea
        {
            get;
            set;
        }
        
        /// <summary>
        /// 禁止排序指标
        /// </summary>
        HashSet<Field> ForbidSortFields
        {
            get;
            set;
        }
    }
}
