/*
 * Holds the saved layout of query data grids. QueryDataGridConfigsXmlKeys supplies the XML element
 * and attribute names used for storage. GridDataConfigsModel holds one widget's name, config key,
 * sort column, sort direction and column list. ColumnConfigsModel holds a single column's ID,
 * position and width.
 */
using System.Collections.Generic;

namespace Flight.BusinessModule;

public sealed class ColumnConfigsModel
{
    public int ID { get; set; }

    public int SequenceNumber { get; set; }

    public int Width { get; set; }
}

public sealed class QueryDataGridConfigsXmlKeys
{
    public static readonly string Version = "Verison";
    public static readonly string RootNode = "QueryTableCinfigs";
    public static readonly string WidgetConfigNode = "WidgetDataGridConfigs";
    public static readonly string WidgetNameAttribute = "WidgetName";
    public static readonly string WidgetConfigKeyAttribute = "WidgetConfigKey";
    public static readonly string WidgetSortColumnIDAttribute = "SortColumnID";
    public static readonly string WidgetSortDirectionAscendingAttribute = "SortDirectionAscending";
    public static readonly string ColumnConfigNode = "ColumnConfigs";
    public static readonly string ColumnIDAttribute = "ID";
    public static readonly string ColumnSequenceNumberAttribute = "SequenceNumber";
    public static readonly string ColumnWidthAttribute = "Width";
}

public class GridDataConfigsModel
{
    public string WidgetName { get; set; }
    public string WidgetConfigKey { get; set; }
    public string WidgetSortColumnID { get; set; }
    /// <summary>
    /// A new model sorts ascending by default, and its ColumnConfigs starts as an empty list, so it
    /// can be iterated without a null check.
    /// </summary>
    public bool WidgetSortDirectionAsceding { get; set; } = true;
    public List<ColumnConfigsModel> ColumnConfigs { get; set; } = [];
}
