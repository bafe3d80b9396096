using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface.PaintGridInterface;

/// <summary>
/// State a grid exposes for paging, sorting and header layout.
/// </summary>
public interface IPaintGridOuterDataProvider
{
    #region Column相关属性

    /// <summary>
    /// 设置Grid支持使用本地排序
    /// </summary>
    bool ColumnSortable { get; set; }

    #endregion

    #region Rows相关属性

    /// <summary>
    /// 每页显示的数据行数
    /// </summary>
    int RowCount { get; set; }

    /// <summary>
    /// 获取表头高度
    /// </summary>
    int HeaderHeight { get; }

    /// <summary>
    /// 设置/获取行高度
    /// </summary>
    double RowHeight { get; set; }

    /// <summary>
    ///  当Grid不排序时，换页数据是从本地数据中读取的，这是读取时在本地数据List中开始读的索引位置
    /// </summary>
    int OrderBegin { get; set; }

    /// <summary>
    ///  当Grid不排序时，换页数据是从本地数据中读取的，这是读取时在指定起始索引往后读的个数
    /// </summary>
    int StepCount { get; set; }

    /// <summary>
    /// 设置总共数据行数
    /// </summary>
    int TotalCount { get; set; }
    #endregion
    #region 排序相关
    /// <summary>
    /// 获取可以本地排序的Fields
    /// </summary>
    List<Field> LocalSortFields { get; }

    /// <summary>
    /// 在需要排序时，排序按照的目标列
    /// </summary>
    List<Field> CanSortFileds { get; set; }

    /// <summary>
    /// 在需要排序时，排序按照的目标列
    /// </summary>
    Field SortField { get; set; }

    /// <summary>
    ///  排序方式
    /// </summary>
    SortOrder SortOrderType { get; set; }

    /// <summary>
    /// 排序按照的默认列
    /// </summary>
    Field DefaultSortField { get; }

    /// <summary>
    /// 默认排序方式
    /// </summary>
    SortOrder DefaultSortOrderType { get; }
    #endregion

    /// <summary>
    /// Columns in the order they currently appear in the header, which can differ from the
    /// configured field order after dragging.
    /// </summary>
    List<Field> HeaderOrderedColumns { get; set; }
    List<Security> SelectedSecurities { get; set; }
    List<Security> DisplayedDataOrder { get; set; }
    /// <summary>
    /// Screen rectangle of each header cell, keyed by field, so mouse positions can be mapped back
    /// to a column.
    /// </summary>
    Dictionary<Field, System.Windows.Rect> HeadersDrawArea { get; set; }
}
