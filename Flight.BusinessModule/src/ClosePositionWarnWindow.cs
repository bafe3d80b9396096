using Flight.Base;
using Privotec.UI;
using Privotec.UI.StandardWindows;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace Flight.BusinessModule
{
    /// <summary>
    /// The view of the over-close warning (built in code; it has no .xaml): one row an account of
    /// the trade group (its name, the lots to close, the lots it can close), the do-not-ask box and
    /// the continue/cancel buttons; continuing closes it with OK.
    /// </summary>
    public partial class ClosePositionWarnWindow
    {
        public ClosePositionWarnWindow(List<Tuple<BrokerAccount, int, int>> infos, Window owner, ProductClass productClass)
            : base(DialogWindowType.DiyContent, new DialogWindowViewModel
            {
                Title = "平仓提示",
                ContentText = "以下账户平仓手数超过可用手数，是否继续下单？",
                LeftButtonText = "继续下单",
                RightButtonText = "取消",
                CheckBoxVisibility = Visibility.Visible,
            })
        {
            Owner = owner;
            _productClass = productClass;
            brushkey = BrushKeys.C1;
            columnConfigs = new[]
            {
                new ColumnConfig { Name = "账户备注", Width = 140, Horizontal = HorizontalAlignment.Left },
                new ColumnConfig { Name = "平仓手数", Width = 80 },
                new ColumnConfig { Name = "可用手数", Width = 80 },
            };
            _dataTable = new DataTable();
            _dataGrid = new DataGrid();
            _panel = new StackPanel();
            _panel.Children.Add(new TextBlock { Text = ViewModel.ContentText, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) });
            _panel.Children.Add(_dataGrid);
            DiyContentControl.Content = _panel;
            OnLeftButtonClick += () =>
            {
                DialogResult = StandardDialogResult.OK;
                btnOK_Click(BtnLeft, new RoutedEventArgs());
            };
            Closing += ClosePositionWarnWindow_Closing;
            InitData(infos);
        }
    }
}
