/*
 * Event argument types for a custom data grid. Each derives from DataGridBaseEventArgs, so every
 * one carries the shared IsDone flag next to its own payload. The payloads cover columns, selected
 * or dragged securities, sorting, mouse wheel and mouse move, hover text styling and trade
 * selection. WPF types such as Cursor, TextBlock, Brush, Point and MouseWheelEventArgs are carried
 * as they are. The classes only hold values set by their constructors or by whoever raises or
 * handles the event.
 */
using Privotec.Core;
using Privotec.Interface;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Privotec.Interface
{
    /// <summary>
    /// Abstract, so only the subclasses are created. IsDone starts false and can be written by any
    /// holder of the argument object.
    /// </summary>
    public abstract class DataGridBaseEventArgs : EventArgs
    {
        public bool IsDone { get; set; }
    }

    public class GridCursorArgs : DataGridBaseEventArgs
    {
        public Cursor Cursor { get; set; }
        public GridCursorArgs(Cursor cursor)
        {
            this.Cursor = cursor;
        }
    }
    public class ColumnArgs : DataGridBaseEventArgs
    {
        /// <summary>
        /// Private setter, so the column's Field is fixed by the constructor.
        /// </summary>
        public Field Field { get; private set; }

        /// <summary>
        /// 用来计算列之间时移动的偏移量.offset > 0时左移? 小于0时右移动
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// 当前正在移动的列
        /// </summary>
        public int ColumnIndex { get; set; }

        /// <summary>
        /// ColumnWidth, DragFinished and Offset are not set by the constructor, so they stay 0 or
        /// false until assigned.
        /// </summary>
        public int ColumnWidth { get; set; }

        public bool DragFinished { get; set; }



        public ColumnArgs(Field field, int index)
        {
            this.Field = field;
            this.ColumnIndex = index;
        }
    }

    public class SelectedSecuritiesArgs : DataGridBaseEventArgs
    {
        /// <summary>
        /// 选择的的范围证券. -->  选中起始证券
        /// </summary>
        public List<Security> SelectedSecurities { get; set; }
        /// <summary>
        /// 选中起始证券.
        /// </summary>
        public int SelectedBeginIndex { get; set; }

        /// <summary>
        /// Keeps the caller's list reference, not a copy, and does not check the begin index
        /// against the list's bounds.
        /// </summary>
        public SelectedSecuritiesArgs(List<Security> securities, int beginIndex)
        {
            this.SelectedSecurities = securities;
            this.SelectedBeginIndex = beginIndex;
        }

    }
    public class QuotationPageSecurityArgs : DataGridBaseEventArgs
    {
        public Security SelectedSecurity { get; set; }

        public QuotationPageSecurityArgs(Security security)
        {
            this.SelectedSecurity = security;
        }
    }

    public class ColumnSortArgs : DataGridBaseEventArgs
    {
        /// <summary>
        /// 列标题点击排序的时候需要排序的列. --> 根据这个证券对证券池进行排序. 
        /// </summary>
        public Field SortField { get; set; }

        /// <summary>
        /// 是否升序或降序 --> 强制升序
        /// </summary>
        public bool IsChangeSortOrderType { get; set; }

        /// <summary>
        /// 是否不点击图钉时排序的证券还是滚动条的起始位置开始排序
        /// </summary>
        public bool IsResetOrderBegin { get; set; }

        /// <summary>
        /// Both flags default to true, so a caller that passes only the field gets both behaviours.
        /// Pass false explicitly to turn either one off.
        /// </summary>
        public ColumnSortArgs(Field sortField, bool isChangeSortOrderType = true, bool isResetOrderBegin = true)
        {
            this.SortField = sortField;
            this.IsChangeSortOrderType = isChangeSortOrderType;
            this.IsResetOrderBegin = isResetOrderBegin;
        }
    }

    /// <summary>
    /// 定位证券参数
    /// </summary>
    public class LocateSecurityArgs : DataGridBaseEventArgs
    {
        public KeyboardElfResultCastArgs CastArgs { get; set; }

        public LocateSecurityArgs(KeyboardElfResultCastArgs castArgs)
        {
            this.CastArgs = castArgs;
        }
    }

    public class MultiStockPageArgs : DataGridBaseEventArgs
    {
        public int Number { get; set; }

        public MultiStockPageArgs(int number)
        {
            this.Number = number;
        }
    }

    public class HoverBlodTextTextArgs : DataGridBaseEventArgs
    {
        /// <summary>
        /// 加粗文本块
        /// </summary>
        public TextBlock BoldTextBlock { get; set; }

        public IPaintGridCellModel CellModel { get; set; }

        public Brush BackgroundBrush { get; set; }

        /// <summary>
        /// 文本加粗用参数
        /// </summary>
        /// <param name="textBlock"></param>
        /// <param name="cellModel"></param>
        /// <param name="backgroundBrush"></param>
        public HoverBlodTextTextArgs(TextBlock textBlock, IPaintGridCellModel cellModel, Brush backgroundBrush)
        {
            this.BoldTextBlock = textBlock;
            this.CellModel = cellModel;
            this.BackgroundBrush = backgroundBrush;
        }
    }

    /// <summary>
    /// 最全证券表交易参数
    /// </summary>
    public class TradeSecuritySelectedArgs : DataGridBaseEventArgs
    {
        /// <summary>
        /// 选择的的证券
        /// </summary>
        public Security Security { get; set; }

        public bool IsBuy { get; set; }

        public bool IsCall { get; set; }

        public IPaintGridCellModel CellModel { get; set; }

        /// <summary>
        /// The overloads differ in what they set. This one fills all four values, the two-argument
        /// form leaves IsBuy and IsCall false, and the parameterless form leaves every property at
        /// its default.
        /// </summary>
        public TradeSecuritySelectedArgs(Security security, bool isBuy, bool isCall, IPaintGridCellModel cellModel)
        {
            this.Security = security;
            this.IsBuy = isBuy;
            this.IsCall = isCall;
            this.CellModel = cellModel;
        }

        public TradeSecuritySelectedArgs(Security security, IPaintGridCellModel cellModel)
        {
            this.Security = security;
            this.CellModel = cellModel;
        }

        public TradeSecuritySelectedArgs()
        {
        }
    }

    public class GridMouseWheelArgs : DataGridBaseEventArgs
    {
        /// <summary>
        /// Holds the original WPF wheel event, so handlers can read its Delta and source, and
        /// IsChecked travels beside it unchanged.
        /// </summary>
        public MouseWheelEventArgs CastArgs { get; set; }

        public bool IsChecked { get; set; }

        public GridMouseWheelArgs(MouseWheelEventArgs castArgs, bool isChecked)
        {
            this.CastArgs = castArgs;
            this.IsChecked = isChecked;
        }
    }

    public class MouseMoveArgs : DataGridBaseEventArgs
    {
        public Security SelectedSecurity { get; set; }

        public Point MousePoint { get; set; }

        /// <summary>
        /// Keyed by uint. The dictionary is kept by reference, so later changes to it are visible
        /// through this argument.
        /// </summary>
        public Dictionary<uint, IPaintGridCellModel> CurrentSecCellModelDic { get; set; }

        public MouseMoveArgs(Security security, Dictionary<uint, IPaintGridCellModel> cellDataModelDic, Point mousePoint)
        {
            this.MousePoint = mousePoint;
            this.SelectedSecurity = security;
            this.CurrentSecCellModelDic = cellDataModelDic;
        }

    }

    public class RowDragArgs : DataGridBaseEventArgs
    {
        public Security DraggingSecurity { get; private set; }

        public Security TargetSecurity { get; private set; }

        public bool IsMoveBefore { get; private set; }

        /// <summary>
        /// The constructor takes the target before the dragged security. All three properties have
        /// private setters, so a RowDragArgs cannot change once it is built.
        /// </summary>
        public RowDragArgs(Security target, Security draggingSec, bool isMoveBefore)
        {
            this.TargetSecurity = target;
            this.DraggingSecurity = draggingSec;
            this.IsMoveBefore = isMoveBefore;
        }
    }



}
