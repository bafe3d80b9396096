using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Flight.Product
{
    /// <summary>
    /// The 操作 cell of a query grid row: one text button per operation (close all, back hand,
    /// close 30%/50%, stops, follow, cancel ...), captioned by the operation's description. A click
    /// hands the row's code and the operation to the nearest ancestor that executes operations
    /// (IExecuteOprate). Without a list of its own, the cell shows the operations that ancestor
    /// gives for its code. A detail row of a position (是否汇总 "0") shows no buttons.
    /// </summary>
    public class PositionOprateCell : UserControl
    {
        public static readonly DependencyProperty ListButtonTypeProperty = DependencyProperty.Register("ListButtonType", typeof(List<OprateButtonType>), typeof(PositionOprateCell), new PropertyMetadata(null, (d, e) => ((PositionOprateCell)d).UpdateBtnVisibility((List<OprateButtonType>)e.NewValue)));

        public List<OprateButtonType> ListButtonType
        {
            get { return (List<OprateButtonType>)GetValue(ListButtonTypeProperty); }
            set { SetValue(ListButtonTypeProperty, value); }
        }

        public static readonly DependencyProperty PositionOprateCellCodeProperty = DependencyProperty.Register("PositionOprateCellCode", typeof(string), typeof(PositionOprateCell), new PropertyMetadata(null));

        public string PositionOprateCellCode
        {
            get { return (string)GetValue(PositionOprateCellCodeProperty); }
            set { SetValue(PositionOprateCellCodeProperty, value); }
        }

        public static readonly DependencyProperty PositionOprateCellHedgeFlagProperty = DependencyProperty.Register("PositionOprateCellHedgeFlag", typeof(string), typeof(PositionOprateCell), new PropertyMetadata(null));

        public static readonly DependencyProperty PositionOprateCellIsShowProperty = DependencyProperty.Register("PositionOprateCellIsShow", typeof(object), typeof(PositionOprateCell), new PropertyMetadata(null, (d, e) => ((PositionOprateCell)d).ApplyIsShow()));

        public object PositionOprateCellIsShow
        {
            get { return GetValue(PositionOprateCellIsShowProperty); }
            set { SetValue(PositionOprateCellIsShowProperty, value); }
        }

        /// <summary>
        /// With the click style a button is underlined while the mouse is over it.
        /// </summary>
        public bool IsButtonClickStyle { get; set; } = true;

        private readonly StackPanel _panel = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };

        public PositionOprateCell()
        {
            Content = _panel;
            Loaded += (s, e) =>
            {
                if (ListButtonType == null)
                    UpdateBtnVisibility(Privotec.Sdk.Helpers.FindVisualParent<IExecuteOprate>(this)?.GetRowOprateButtonType(PositionOprateCellCode));
            };
        }

        /// <summary>
        /// Shows one button per operation of <paramref name="buttonTypes"/>, in its order.
        /// </summary>
        public void UpdateBtnVisibility(List<OprateButtonType> buttonTypes)
        {
            _panel.Children.Clear();
            if (buttonTypes == null)
                return;
            foreach (var type in buttonTypes)
            {
                var button = new TextBlock { Text = type.GetDescription(), Margin = new Thickness(4, 0, 4, 0), Cursor = Cursors.Hand, Tag = type };
                button.SetForegroundKey(BrushKeys.Blue6);
                if (IsButtonClickStyle)
                {
                    button.MouseEnter += (s, e) => button.TextDecorations = TextDecorations.Underline;
                    button.MouseLeave += (s, e) => button.TextDecorations = null;
                }
                button.MouseLeftButtonUp += (s, e) =>
                {
                    e.Handled = true;
                    Privotec.Sdk.Helpers.FindVisualParent<IExecuteOprate>(this)?.ExecuteOprate(PositionOprateCellCode, type);
                };
                _panel.Children.Add(button);
            }
        }

        private void ApplyIsShow()
        {
            _panel.Visibility = "0" == PositionOprateCellIsShow?.ToString() ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
