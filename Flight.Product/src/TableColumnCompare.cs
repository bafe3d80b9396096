/*
 * Orders DataRows by one named column, reading each cell as text and converting it according to
 * the configured column type before comparing. Int, Double and Percent cells are parsed to
 * numbers, and blank cells become int.MinValue so they sort lowest. String cells are compared as
 * dates when both values parse as DateTime, and otherwise as plain strings.
 */
using Jalsavan.Sdk;

using System;
using Flight.Base;
using System.Collections.Generic;
using System.Data;

namespace Flight.Product;

/// <summary>
/// 表格列排序比较
/// </summary>
public class TableColumnCompare : IComparer<DataRow>
{
    /// <summary>
    /// 列名
    /// </summary>
    public string ColumnName { get; set; }

    /// <summary>
    /// 列类型
    /// </summary>
    public ColumnType ColumnType { get; set; }


    /// <summary>
    /// 构造函数
    /// </summary>
    public TableColumnCompare(string columnName, ColumnType columnType)
    {
        ColumnName = columnName;
        ColumnType = columnType;
    }
    /// <summary>
    /// 比较
    /// </summary>
    public int Compare(DataRow x, DataRow y)
    {
        string columnValue1 = x[ColumnName].ToString();
        string columnValue2 = y[ColumnName].ToString();

        if (ColumnType == ColumnType.Int)
        {
            int value1 = GetIntValue(columnValue1);
            int value2 = GetIntValue(columnValue2);
            return value1.CompareTo(value2);
        }


        else if (ColumnType == ColumnType.Double)
        {
            double value1 = GetDoubleValue(columnValue1);
            double value2 = GetDoubleValue(columnValue2);
            return value1.CompareTo(value2);
        }

        else if (ColumnType == ColumnType.Percent)
        {
            double value1 = GetPercentValue(columnValue1);
            double value2 = GetPercentValue(columnValue2);
            return value1.CompareTo(value2);
        }


        else if (ColumnType == ColumnType.String)
        {
            // Both values must parse for date ordering, so a date paired with ordinary text falls
            // back to string comparison.
            if (DateTime.TryParse(columnValue1, out var timevalue1)
                && DateTime.TryParse(columnValue2, out var timevalue2))
            {
                // Only the column named exactly 成交时间 uses plain DateTime ordering; other
                // date-valued columns go through TradeTimeCompare.
                if ("成交时间".Equals(ColumnName))
                    return timevalue1.CompareTo(timevalue2);
                else
                    return timevalue1.TradeTimeCompare(timevalue2);
            }
            else
            {
                return columnValue1.CompareTo(columnValue2);
            }
        }

        // Any other column type makes every pair of rows compare equal.
        return 0;
    }

    private int GetIntValue(string str)
    {
        // Non-blank text that fails to parse becomes 0, because TryParse leaves the value at 0:
        // "abc" gives 0, while "" gives int.MinValue.
        int.TryParse(str, out int value);
        if (!string.IsNullOrWhiteSpace(str))
            return value;
        else
            return int.MinValue;
    }
    private double GetDoubleValue(string str)
    {
        double.TryParse(str, out var value);
        if (!string.IsNullOrWhiteSpace(str))
            return value;
        else
            return int.MinValue;
    }

    private double GetPercentValue(string str)
    {
        if (str == null)
            return 0;
        // Only trailing percent signs are removed before parsing, so "12.5%" becomes 0.125; blank
        // input returns int.MinValue without scaling.
        double.TryParse(str.TrimEnd('%'), out var value);

        if (!string.IsNullOrWhiteSpace(str))
            return value / 100;
        else
            return int.MinValue;
    }
}
