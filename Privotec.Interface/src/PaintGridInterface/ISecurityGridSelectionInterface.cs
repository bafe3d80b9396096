/*
 * Defines how a grid's selected securities are read, set and cleared, with an event for selection
 * changes and two flags for automatically selecting the first security.
 */
using System;
using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface.PaintGridInterface;

public interface ISecurityGridSelectionInterface
{
    //是否默认选中第一只
    bool AutoSelectedFirstSecurity { get; set; }
    bool AutoSelectedOnlyOnce { get; set; }

    List<Security> SelectedSecurities { get; }

    /// <summary>
    /// 设置选中证券
    /// </summary>
    /// <param name="security">选中证券</param>
    /// <param name="index">置顶位置</param>
    void SetSelectedSecurity(Security security, int index = -1);

    void ClearSelection();

    event EventHandler SecuritySelectionChanged;
}
