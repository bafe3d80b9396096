/*
 * Shows a grid of transfer records for one account and bank, fetched from
 * ITradeCallerService.GetTransferSerial. Nothing is queried until BankID holds a non-blank value,
 * which RefreshCapitalDetail sets. Later refreshes reuse that BankID, whether they come from the
 * context menu, from the widget becoming visible or from the service's OnBankBrokerChanged event.
 * Each query runs asynchronously and writes its results, through the Dispatcher, into a DataTable
 * whose default view is the grid's source. Dispose removes the event subscription that the
 * constructor adds.
 */
using Flight.Base;
using Flight.Product.Controls;
using Privotec.Interface;
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;
using Widget = Flight.Product.Controls.Widget;
using Privotec.UI;

namespace Flight.Product
{
    class TransferSerialWidget : Widget, IDisposable
    {
        BrokerAccount _account;
        public String BankID;
        DataGrid _data_grid = new DataGrid() { Name = "TransferSerialWidget", HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
        readonly DataTable _data_table = new DataTable();
        /// <summary>
        /// This order fixes both the DataTable column order and the index that UpdateTransferTable
        /// writes each value to; each Name must match a key in that method's row dictionary, or the
        /// cell shows "--".
        /// </summary>
        private static readonly ColumnConfig[] _column_configs = new[]
        {
            new ColumnConfig
            {
                Name = "流水号",
                Width = 70,
                ColumnType = ColumnType.String,
                Horizontal = HorizontalAlignment.Left
                
            },
            new ColumnConfig
            {
                Name = "操作时间",
                Width = 130,
                ColumnType = ColumnType.String,
                Horizontal = HorizontalAlignment.Left
            },
            new ColumnConfig
            {
                Name = "操作类别",
                Width = 85,
                ColumnType = ColumnType.String,
                Horizontal = HorizontalAlignment.Left
            },
            new ColumnConfig
            {
                Name = "金额",
                Width = 70,
                ColumnType = ColumnType.Double,
                Horizontal = HorizontalAlignment.Left
            },
            new ColumnConfig
            {
                Name = "处理状态",
                Width = 60,
                ColumnType = ColumnType.String,
                Horizontal = HorizontalAlignment.Left
            },
            new ColumnConfig
            {
                Name = "处理结果",
                Width = 150,
                ColumnType = ColumnType.String,
                Horizontal = HorizontalAlignment.Left
            },
            new ColumnConfig
            {
                Name = "币种",
                Width = 60,
                ColumnType = ColumnType.String,
                Horizontal = HorizontalAlignment.Left

            },
            new ColumnConfig
            {
                Name = "银行代码",
                Width = 60,
                ColumnType = ColumnType.String,
                Horizontal = HorizontalAlignment.Left

            },
            new ColumnConfig
            {
                Name = "银行名称",
                Width = 70,
                ColumnType = ColumnType.String,
                Horizontal = HorizontalAlignment.Left

            }
        };

        public TransferSerialWidget(BrokerAccount account)
        {
            // Starts empty, so RequestQryTransfer returns without querying until a bank ID is
            // given.
            BankID = string.Empty;
            BorderThickness = new System.Windows.Thickness(1);
            SetResourceReference(BorderBrushProperty, BrushKeys.L1);


            InitDataGrid();
            InitContextMenu();

            Content = _data_grid;

            // The service keeps a reference to this handler until Dispose unsubscribes it.
            AppService.GetService<ITradeCallerService>().OnBankBrokerChanged += TradeAdapter_OnBankBrokerChanged;
            _account = account;
        }
        private void TradeAdapter_OnBankBrokerChanged(BrokerAccount account)
        {
            // The account passed by the event is not used; the query runs for the stored _account
            // and BankID.
            if (this.IsVisible) // 当前页签显示时才执行,不在可见页签则不执行
            {
                RequestQryTransfer();
            }
        }
        public void InitDataGrid()
        {
            // The grid is passed by ref, so the handlers and ItemsSource set below are attached to
            // whatever grid the call leaves in the field.
            QueryStyle.GenerateDataGrid("", _column_configs, ref _data_grid);
            // Clears the selection when the grid loses focus, so no row stays highlighted.
            _data_grid.LostFocus += (sender, e) => {
                if (_data_grid.Items.Count > 0 && _data_grid.SelectedIndex >= 0)
                {
                    _data_grid.SelectedIndex = -1;
                }

            };
            foreach (var config in _column_configs)
            {
                // Every column stores RowValue objects, which UpdateTransferTable builds from
                // display text and a brush key.
                _data_table.Columns.Add(new DataColumn(config.Name, typeof(RowValue)));
            }

            this.IsVisibleChanged += OnModuleVisibleChanged;
            _data_grid.ItemsSource = _data_table.DefaultView;

        }
        private void OnModuleVisibleChanged(object obj, DependencyPropertyChangedEventArgs e)
        {
            // While the app is embedding, becoming visible triggers no refresh.
            if (AppManager.GetInstance().IsEmbeding)
                return;
            if ((bool)e.NewValue)
            {
                // Passing an empty ID keeps the current BankID, clears the rows and queries again.
                this.RefreshCapitalDetail("");
            }
        }
        private void RefreshItem_Click(object sender, RoutedEventArgs e)
        {
            RefreshCapitalDetail("");
        }
        private void InitContextMenu()
        {
            var contextmenuItems = new ContextMenu();
            var menuItemRefresh = new MenuItem { Header = "刷新" };
            menuItemRefresh.Click += RefreshItem_Click;
            menuItemRefresh.SetResourceReference(MenuItem.BackgroundProperty, BrushKeys.F1);


            contextmenuItems.Items.Add(menuItemRefresh);

            _data_grid.ContextMenu = contextmenuItems;
        }
        private void UpdateTransferTable(List<TransferSerial> data)
        {
            // A null or empty result leaves the table as it is; RefreshCapitalDetail has already
            // cleared the rows before querying, but a query started by the bank-broker event has
            // not.
            if (data == null || data.Count == 0)
            {
                return;
            }
            if (_data_table.Rows != null && _data_table.Rows.Count > 0)
            {
                _data_table.Rows.Clear();
            }

            foreach (var serial in data)
            {
                var row = _data_table.Rows.Add();
                var index = 0;
                // The keys are column names, and values are placed by the column order in
                // _column_configs, not by the order listed here.
                var rowDict = new Dictionary<string, object>
                {
                    { "操作时间",serial.TradeTime },
                    { "流水号",serial.PlateSerialID },
                    { "操作类别", serial.TransferType.GetEnumDescription() },
                    { "金额", serial.TradeAmount },
                    { "处理状态", serial.ErrorNo },
                    { "处理结果",serial.ErrorMsg??"" },
                    { "币种", "人民币" },
                    { "银行代码",serial.BankID },
                    { "银行名称",serial.BankName }
                };
                foreach (var config in _column_configs)
                {
                    var foreColor = BrushKeys.C1;
                    if (rowDict.TryGetValue(config.Name, out var value))
                    {
                        if (config.ColumnType == ColumnType.String)
                        {
                            row[index] = new RowValue(value.SafeToString(), foreColor);
                        }
                        else if (config.ColumnType == ColumnType.Money)
                        {
                            row[index] = new RowValue(value.SafeToString(), foreColor);
                        }
                        else if (config.ColumnType == ColumnType.Double)
                        {
                            // This is an unboxing cast, so TradeAmount must be boxed as a double;
                            // for example, 1234.5 is shown as "1234.50".
                            var num = (double)value;
                            row[index] = new RowValue(num.ToString("F2"), foreColor);
                        }
                    }
                    else
                    {
                        // A column with no dictionary entry shows "--".
                        row[index] = new RowValue("--", BrushKeys.C1);
                    }

                    index++;
                }
            }
        }
        private async void RequestQryTransfer()
        {
            if (string.IsNullOrWhiteSpace(BankID))
            {
                return;
            }
            var arg = new GetTransferSerialArg
            {
                BankID = this.BankID,
                BrokerAccount = _account
            };
            var queryResult = await AppService.GetService<ITradeCallerService>().GetTransferSerial(arg);
            var result = queryResult;
            // Errors and null data end the query with no message, leaving whatever rows the table
            // already has.
            if (result.IsError || result.Data == null)
            {
                return;
            }
            // Invoke runs the table update on the widget's UI thread and waits for it to finish.
            this.Dispatcher.Invoke(() =>
            {
                UpdateTransferTable(result.Data);
            });
        }
        //查询历史资金流水明细
        public void RefreshCapitalDetail(string bankID = "")
        {
            if (!string.IsNullOrWhiteSpace(bankID))
            {
                BankID = bankID;
            }
            if (_data_table.Rows != null && _data_table.Rows.Count > 0)
            {
                _data_table.Rows.Clear();
            }
            RequestQryTransfer();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes the handler added in the constructor, so the service no longer refers to this
        /// widget.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            AppService.GetService<ITradeCallerService>().OnBankBrokerChanged -= TradeAdapter_OnBankBrokerChanged;
        }
    }
}
