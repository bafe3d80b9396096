/*
 * Groups the column and header layout settings of a grid, covering frozen columns, resizing,
 * dragging and hiding the header, plus a call that sets which fields are shown as header columns.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface.PaintGridInterface;

public interface ISecurityGridViewInterface
{
    int FrozenColumnCount { get; set; }

    bool IsFrozenFromLeft { get; set; }

    bool ColumnWidthChangeable { get; set; }

    bool ColumnDraggable { get; set; }

    /// <summary>
    ///  是否隐藏GridHeader
    /// </summary>
    bool GridHeaderIsHide { get; set; }

    /// <summary>
    /// 设置表头中显示的列
    /// </summary>
    /// <param name="headerFields">传入需要展示的Fields</param>
    /// <param name="needSave"></param>
    /// <param name="isUpdate"></param>
    void SetGridColumnHeader(List<Field> headerFields, bool needSave, bool isUpdate);
}
