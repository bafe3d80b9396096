/*
 * Builds a borderless dialog for creating cloud stop orders of three kinds. The kind is chosen
 * through three radio-button tabs, which pass the choice to an embedded SetStopOrderWidget. That
 * widget holds the order form and handles closing. The constructor fixes the starting kind, lays
 * out a title bar, the tabs and an optional multi-account selector, and then sets the title from
 * the kind. Each time the selector changes, its account or group is copied onto the widget.
 * LoadData passes positions on to the widget and can only run after construction.
 * StopLossProfitSelectControl is a separate two-button loss/profit toggle that reorders its
 * buttons by stop kind and raises StopLossChanged on each click.
 */
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using static Privotec.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// Shell around SetStopOrderWidget that supplies the title row, the kind tabs and, optionally,
    /// an account selector. Disposing it disposes only the selector, if one was created.
    /// </summary>
    internal class SetStopOrderWindow : TradeWindow, IDisposable
    {
        private FlightTransparentButton _questionButton;
        TextBlock tbTitle;
        StackPanel panelTab;
        Border borderName;
        TextBlock tbName;
        RadioButton tab1;
        RadioButton tab2;
        RadioButton tab3;
        /// <summary>
        /// Holds the order form. Tab switches, popup closing, account changes, data loading and the
        /// close button all act through it.
        /// </summary>
        SetStopOrderWidget setStopOrderWidget;
        /// <summary>
        /// Account and group given to the constructor. They seed the selector and the widget, but
        /// they stay at their constructor values when the selector changes, because the widget's
        /// own properties are updated instead.
        /// </summary>
        protected BrokerAccount SelectedAccount;
        protected TradeGroup SelectedGroup;
        /// <summary>
        /// Created only when multiAccount is true and null otherwise, which InitView and Dispose
        /// both check for.
        /// </summary>
        private MultiAccountsControl _accountControl;
        public FlightSystemButton CloseButton = new FlightSystemButton() { ButtonType = FlightSystemButtonType.CloseBtn };
        /// <summary>
        /// Kind chosen at construction. Tab clicks change the widget's kind but not this field.
        /// </summary>
        public StopType StopType = StopType.StopLoss;

        /// <summary>
        /// Order matters here. Account and group must be stored before InitView, because InitView
        /// hands them to the selector and the widget. InitStopType must run after InitView, because
        /// it writes into tbTitle, which InitView creates.
        /// </summary>
        public SetStopOrderWindow(StopType stopType = StopType.StopLoss, BrokerAccount account = null, TradeGroup group = null, bool multiAccount = false)
          : base(false)
        {
            SelectedAccount = account;
            this.SelectedGroup = group;
            HideCaptionBar();
            // Making the main window the owner lets CenterOwner below centre the dialog over it.
            Owner = Application.Current.MainWindow;
            this.Width = 580;
            this.Height = 473;

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            StopType = stopType;
            InitView(stopType, multiAccount);
            InitStopType(stopType);
            this.EnableDragging();
            UseTradeTipWindow.ShowTipWindow("FirstUseStopOrderTrade");
        }

        /// <summary>
        /// Builds a DockPanel with a 28-pixel title row docked on top and a content Grid filling
        /// the rest. The tab strip, the hidden name badge, the optional selector and the widget all
        /// sit in the same cell of that Grid, so they are positioned by top margins rather than by
        /// rows.
        /// </summary>
        private void InitView(StopType stopType, bool multiAccount = false)
        {
            FontSize = 13;
            var dockPanel = new DockPanel
            {
                LastChildFill = true,
            };
            dockPanel.SetBackgroundKey(BrushKeys.F1);
            var grid = new Grid
            {
                Height = 28
            };
            var content = new Grid();
            content.SetResourceReference(ForegroundProperty, BrushKeys.C1);
            grid.SetBackgroundKey(BrushKeys.F3);

            dockPanel.AddChildFLight(grid, Dock.Top);
            dockPanel.Children.Add(content);

            tbTitle = new TextBlock()
            {
                Text = "创建止盈止损",
                Margin = new Thickness(8, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
            };
            tbTitle.SetForegroundKey(BrushKeys.C1);

            grid.Children.Add(tbTitle);

            CloseButton.HorizontalAlignment = HorizontalAlignment.Right;
            CloseButton.Click += BtnCancel_Click;
            grid.Children.Add(CloseButton);

            var tipQuestion = new PrivotecIcon("GeometryGroup.Question")
            {
                Width = 13,
                Height = 13,
                Margin = new Thickness(0, 2, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center
            };

            // The 90-pixel left margin places the button just after the title text. Its tooltip is
            // the generic tip text (isModify false), whatever the starting kind.
            _questionButton = new FlightTransparentButton
            {
                Content = tipQuestion,
                ToolTip = GetTipMessage(false, StopType.StopLoss),
                Visibility = Visibility.Visible,
                Width = 20,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(90, 0, 0, 0)
            };

            _questionButton.Click += QuestionButton_Click;
            grid.Children.Add(_questionButton);

            panelTab = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 13, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top
            };

            // Z-index 2 keeps the tabs above the widget, which shares the same grid cell and is
            // added later.
            Panel.SetZIndex(panelTab, 2);

            // Only the tab matching the requested kind starts checked. IsChecked is set in the
            // initializer before CreateTabBtn attaches the Checked handler, so building the tabs
            // does not call ChangeStopType.
            tab1 = CreateTabBtn("云止损单", StopType == StopType.StopLoss);
            tab2 = CreateTabBtn("云止盈单", StopType == StopType.StopProfit);
            tab3 = CreateTabBtn("云保本单", StopType == StopType.StopProtection);
            panelTab.Children.Add(tab1);
            panelTab.Children.Add(tab2);
            panelTab.Children.Add(tab3);


            // Badge the same size as a tab, placed at the same spot and z-index, and collapsed
            // from the start.
            borderName = new Border
            {
                Width = 90,
                Height = 26,
                BorderThickness = new Thickness(1),
                Margin = new Thickness(0, 22, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
                Visibility = Visibility.Collapsed,
            };
            borderName.SetBorderBrushKey(BrushKeys.L1);
            borderName.SetBackgroundKey(BrushKeys.F1);
            tbName = new TextBlock
            {
                Text = "修改云损盈单",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };

            borderName.Child = tbName;
            Panel.SetZIndex(borderName, 2);

            content.Children.Add(panelTab);
            content.Children.Add(borderName);

            // With several accounts, the window grows by 18 pixels and the selector takes the top
            // of the content area. Everything below is pushed down: the tabs from 13 to 38, the
            // badge from 22 to 40 and the widget from 50 to 66.
            if (multiAccount)
            {
                this.Height += 18;
                _accountControl = new MultiAccountsControl
                {
                    Height = 30,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(8, 8, 0, 5)
                };
                content.Children.Add(_accountControl);
                _accountControl.SetSelectGroupOrAccount(SelectedGroup, SelectedAccount);
                _accountControl.SelectorChanged += AccountControl_SelectorChanged;
                panelTab.Margin = new Thickness(0, 38, 0, 0);
                borderName.Margin = new Thickness(0, 40, 0, 0);
            }

            setStopOrderWidget = new SetStopOrderWidget(this, stopType, SelectedAccount, SelectedGroup);
            // Losing focus closes any popups the widget has open, so they do not float over other
            // windows.
            this.Deactivated += SetStopOrderWindow_Deactivated;
            if (multiAccount)
            {
                setStopOrderWidget.Margin = new Thickness(11, 66, 11, 0);
            }
            else
            {
                setStopOrderWidget.Margin = new Thickness(11, 50, 11, 0);
            }

            content.Children.Add(setStopOrderWidget);

            this.Content = dockPanel;

            // The third tab is shown only if the condition-switch service supports conditional
            // orders for the account in use. That is the first selected account when the selector
            // exists, otherwise the constructor's account, which may be null. The check runs once
            // here and is not repeated on selector changes.
            var account = _accountControl == null ? SelectedAccount : _accountControl.GetSelectedAccounts().FirstOrDefault();
            tab3.Visibility = Jalsavan.Sdk.AppService.GetService<IConditionSwitchService>().SupportCondiOrder(account) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SetStopOrderWindow_Deactivated(object sender, EventArgs e)
        {
            setStopOrderWidget.CloseAllPopup();
        }

        /// <summary>
        /// Copies the selector's current account and group onto the widget, so later actions in the
        /// form use the new selection.
        /// </summary>
        private void AccountControl_SelectorChanged(MultiAccountsControl accountControl)
        {

            setStopOrderWidget.SelectedAccount = accountControl.SelectedAccount;
            setStopOrderWidget.SelectedGroup = accountControl.SelectedGroup;
        }

        /// <summary>
        /// Opens the usage help page in an embedded browser window that Escape closes.
        /// </summary>
        private void QuestionButton_Click(object sender, RoutedEventArgs e)
        {
            CefBrowserWindow cefBrowserWindow = new CefBrowserWindow("https://help.example/special/phone/wapsubject_33149.shtml?devicetype=pc", "Product.StopLossDescription");
            PrivotecWindowExtension.EnableEscapeQuit(cefBrowserWindow);
            cefBrowserWindow.SetTitleContent("止盈止损使用说明");
            cefBrowserWindow.Show();
        }

        /// <summary>
        /// Builds a three-line numbered tooltip. With isModify false, the generic term is inserted
        /// into each line; otherwise the stop kind's enum description is used.
        /// </summary>
        private string GetTipMessage(bool isModify = false, StopType stopType = StopType.StopLoss)
        {
            var text = isModify ? stopType.GetEnumDescription() : "损盈";
            var tipText = "1." + text + "单不保证成交，50 % 的概率成交在对价，可能会存在1个或者多个点差。\n" +
                $"2.{text}" + $"单触发后，如果持仓数量不足，交易柜台会拒绝相应交易请求。\n" +
                $"3.{text}" + $"单在云端运行，不受软件开启或者关闭影响，同时会自动确认结算单。";
            return tipText;
        }

        /// <summary>
        /// Creates one tab as a RadioButton styled from the TabRadioButton application resource.
        /// The -1 left margin overlaps neighbouring borders by one pixel. With no GroupName set,
        /// the three tabs share their parent panel's group, so checking one unchecks the others.
        /// </summary>
        private RadioButton CreateTabBtn(string name, bool isChecked = false)
        {
            var btn = new RadioButton
            {
                Width = 90,
                Height = 26,
                Content = name,
                Margin = new Thickness(-1, 0, 0, 0),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsChecked = isChecked,
                Style = (Style)Application.Current.Resources["TabRadioButton"]
            };
            btn.Checked += BtnStop_Click;
            return btn;
        }

        /// <summary>
        /// Overwrites the title and the badge with the create caption, replacing the kind title set
        /// by InitStopType, and then hands the positions and the current position to the widget.
        /// </summary>
        public void LoadData(List<PositionInfo> positions, PositionInfo currentPos)
        {
            this.tbName.Text = "创建止盈止损";
            this.tbTitle.Text = "创建止盈止损";
            setStopOrderWidget.LoadData(positions, currentPos);
        }

        /// <summary>
        /// Sets the title row text and the window Title from the kind. A value outside the three
        /// kinds leaves the title text as InitView set it.
        /// </summary>
        private void InitStopType(StopType stopType)
        {
            StopType = stopType;

            if (StopType == StopType.StopLoss)
            {
                tbTitle.Text = "云止损单";
            }
            else if (StopType == StopType.StopProfit)
            {
                tbTitle.Text = "云止盈单";
            }
            else if (StopType == StopType.StopProtection)
            {
                tbTitle.Text = "云保本单";
            }
            this.Title = tbTitle.Text;
        }

        /// <summary>
        /// Picks the kind by comparing the tab's caption with the captions passed to CreateTabBtn,
        /// so a caption changed in one place must also be changed here. The handler runs only on
        /// Checked, so clicking an already checked tab does nothing.
        /// </summary>
        private void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as RadioButton;
            if (btn.Content.ToString() == "云止损单")
            {
                setStopOrderWidget.ChangeStopType(StopType.StopLoss);
            }
            else if (btn.Content.ToString() == "云止盈单")
            {
                setStopOrderWidget.ChangeStopType(StopType.StopProfit);
            }
            else if (btn.Content.ToString() == "云保本单")
            {
                setStopOrderWidget.ChangeStopType(StopType.StopProtection);
            }
        }
        /// <summary>
        /// The close button defers to the widget, passing false; this handler itself does not close
        /// the window.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.setStopOrderWidget.Close(false);
        }

        #region IDisposable Support
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only the selector holds something to dispose; without multiAccount, this does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            _accountControl?.Dispose();
        }
        #endregion
    }
    /// <summary>
    /// Horizontal pair of bordered labels acting as a loss/profit toggle. StopType decides their
    /// order (loss first only for StopLoss), and StopLossType decides which one is highlighted.
    /// </summary>
    public class StopLossProfitSelectControl : StackPanel
    {
        public event Action<StopLossButtonType> StopLossChanged;
        private StopType _stopType;
        /// <summary>
        /// Reorders the two borders. Assigning the current value returns early and leaves the order
        /// unchanged.
        /// </summary>
        public StopType StopType
        {
            get { return _stopType; }
            set
            {
                if (_stopType == value) { return; }
                _stopType = value;
                if (value == StopType.StopLoss)
                {
                    this.Children.Clear();
                    this.Children.Add(_borderLoss);
                    this.Children.Add(_borderProfit);
                }
                else
                {
                    this.Children.Clear();
                    this.Children.Add(_borderProfit);
                    this.Children.Add(_borderLoss);
                }
            }
        }
        private Border _borderLoss;
        private Border _borderProfit;
        private TextBlock _tbLoss;
        private TextBlock _tbProfit;
        private StopLossButtonType _stopLossType;
        /// <summary>
        /// Rebuilds the order from StopType and highlights exactly one label: Loss lights the loss
        /// label, and any other value lights the profit label. Unlike StopType, there is no early
        /// return, so setting the same value again repeats the restyling.
        /// </summary>
        public StopLossButtonType StopLossType
        {
            get { return _stopLossType; }
            set
            {
                _stopLossType = value;
                if (value == StopLossButtonType.Loss)
                {
                    this.Children.Clear();
                    if (StopType == StopType.StopLoss)
                    {
                        this.Children.Add(_borderLoss);
                        this.Children.Add(_borderProfit);
                    }
                    else
                    {
                        this.Children.Add(_borderProfit);
                        this.Children.Add(_borderLoss);
                    }

                    SetLossStyle(true);
                    SetProfitStyle(false);
                }
                else
                {
                    this.Children.Clear();
                    if (StopType == StopType.StopLoss)
                    {
                        this.Children.Add(_borderLoss);
                        this.Children.Add(_borderProfit);
                    }
                    else
                    {
                        this.Children.Add(_borderProfit);
                        this.Children.Add(_borderLoss);
                    }
                    SetLossStyle(false);
                    SetProfitStyle(true);
                }
            }
        }
        /// <summary>
        /// Starts profit first with neither label highlighted. Each label is 40×20 with a hand
        /// cursor, and clicks are caught on the tunnelling preview pass.
        /// </summary>
        public StopLossProfitSelectControl()
        {
            _borderLoss = new Border
            {
                BorderThickness = new Thickness(1),
                Width = 40,
                Height = 20,
                Cursor = Cursors.Hand
            };
            _borderProfit = new Border
            {
                BorderThickness = new Thickness(1),
                Width = 40,
                Height = 20,
                Cursor = Cursors.Hand
            };
            _tbLoss = new TextBlock
            {
                Text = "亏损",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            _tbProfit = new TextBlock
            {
                Text = "盈利",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            _borderLoss.Child = _tbLoss;
            _borderProfit.Child = _tbProfit;
            this.Children.Add(_borderProfit);
            this.Children.Add(_borderLoss);
            this.Orientation = Orientation.Horizontal;
            _tbLoss.SetFontSizeKey(FontKeys.Small);
            _tbProfit.SetFontSizeKey(FontKeys.Small);
            _borderLoss.PreviewMouseLeftButtonDown += _borderLoss_PreviewMouseLeftButtonDown;
            _borderProfit.PreviewMouseLeftButtonDown += _borderProfit_PreviewMouseLeftButtonDown;
            SetLossStyle(false);
            SetProfitStyle(false);
        }
        /// <summary>
        /// The property is set before the event is raised, so subscribers reading StopLossType see
        /// the new value.
        /// </summary>
        private void _borderProfit_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            StopLossType = StopLossButtonType.Profit;
            this.StopLossChanged?.Invoke(StopLossType);
        }

        private void _borderLoss_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            StopLossType = StopLossButtonType.Loss;
            this.StopLossChanged?.Invoke(StopLossType);
        }
        /// <summary>
        /// Selected uses a Green6 border and text over a Green6 fill at 0.1 opacity; unselected
        /// uses the neutral L2, C2 and F3 keys.
        /// </summary>
        private void SetLossStyle(bool isChecked)
        {
            if (isChecked)
            {
                _borderLoss.SetBorderBrushKey(BrushKeys.Green6);
                _tbLoss.SetForegroundKey(BrushKeys.Green6);
                _borderLoss.SetBackgroundKey(SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Green6, 0.1));
            }
            else
            {
                _borderLoss.SetBorderBrushKey(BrushKeys.L2);
                _tbLoss.SetForegroundKey(BrushKeys.C2);
                _borderLoss.SetBackgroundKey(BrushKeys.F3);
            }
        }
        /// <summary>
        /// Same scheme as the loss label but with Red6, so profit and loss stay visually distinct
        /// when selected.
        /// </summary>
        private void SetProfitStyle(bool isChecked)
        {
            if (isChecked)
            {
                _borderProfit.SetBorderBrushKey(BrushKeys.Red6);
                _tbProfit.SetForegroundKey(BrushKeys.Red6);
                _borderProfit.SetBackgroundKey(SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Red6, 0.1));
            }
            else
            {
                _borderProfit.SetBorderBrushKey(BrushKeys.L2);
                _tbProfit.SetForegroundKey(BrushKeys.C2);
                _borderProfit.SetBackgroundKey(BrushKeys.F3);
            }
        }
    }

}
