/*
 * Builds the traditional order layout. Radio buttons choose buy or sell and open, close or
 * close-today, and the single rbTrade button sends the order. InitTraditionalPriceVolume and
 * InitTraditionalTradeButton create these controls once; ChangeFormToVerticalTraditional and
 * ChangeFormToHorizontalTraditional place them into the shared grids after RemoveAllGridChildren,
 * keeping the row and column order of the three-key layouts. Radio-button, price-text and volume
 * changes all flow into OnMarkBtnChecked, which refreshes the order summary and passes side and
 * open price to the stop control. Orders from rbTrade and from the three-key buttons both end in
 * CommonTradeHandle.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;
using Flight.Product.Controls;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Flight.Product.CustomControls
{
    /// <summary>
    /// 传统下单
    /// </summary>
    public partial class CustomTradeBoard
    {
        // 传统类型下单按钮大小与三键下单按钮大小保持一致
        private const double _maxTradeBtnRowHeightTraditional = 36;

        #region 竖版
        /// <summary>
        /// Pixel height of the vertical price area. After the 13-pixel top margin, 164 pixels
        /// remain, which equals the 19 + 40 + 40 + 65 star weights of gridPriceVolume's four rows.
        /// </summary>
        private const double _verticalPriceRowMaxHeightTraditional = 177;
        /// <summary>
        /// Derived height: 32 + 12 = 44 pixels, the minimum three-key button height plus the
        /// 12-pixel top margin of gridTradeBtn. In horizontal form the same number is reused as a
        /// star weight in gridPriceVolume.
        /// </summary>
        private const double _verticalTradeBtnRowMaxHeightTraditional = _minTradeBtnHeightThreeKey + 12;
        #endregion

        #region 横版
        /// <summary>
        /// These match the three-key horizontal constants, so switching order mode keeps the
        /// horizontal band and its columns the same size.
        /// </summary>
        private const double _horizontalFirstRowMaxHeightTraditional = 233;

        private const double _horizontalPriceColumnMaxWidthTraditional = 162;
        private const double _horizontalTradeBtnColumnMaxWidthTraditional = 106;
        #endregion

        #region UI
        /// <summary>
        /// Each grid holds one radio group as a single unit: the buy/sell pair, and the
        /// open/close/close-today trio. Either form can then place a whole group in one cell.
        /// </summary>
        private Grid gridBuySellbtn;
        private Grid gridClosebtn;
        private BuySellRadioButton rbBuy;
        private BuySellRadioButton rbSell;
        private BuySellRadioButton rbOpen;
        private BuySellRadioButton rbClose;
        private BuySellRadioButton rbCloseToday;
        /// <summary>
        /// The one order button of this mode. Its content shows the pending order, and a mouse-down
        /// on it goes to OnTraditionalTradeButtonMouseDown.
        /// </summary>
        private BuySellRadioButton rbTrade;

        /// <summary>
        /// Summary lines shown above rbTrade only in horizontal form, where rbTrade itself shows
        /// just the side and offset.
        /// </summary>
        private TextBlock tbInstrument;
        private TextBlock tbVolumn;
        private TextBlock tbOrderPrice;

        private StackPanel stackTradeInfo;
        #endregion

        #region Method
        /// <summary>
        /// Creates the summary TextBlocks, their stack and rbTrade. This must run before
        /// BindTraditionalEvents, which hooks rbTrade.
        /// </summary>
        private void InitTraditionalTradeButton()
        {
            tbInstrument = new TextBlock() { Opacity = 0.87 };
            tbVolumn = new TextBlock() { Opacity = 0.87, Margin = new Thickness(0, 7, 0, 7) };
            tbOrderPrice = new TextBlock() { Opacity = 0.87 };

            tbInstrument.SetForegroundKey(BrushKeys.C1);
            tbVolumn.SetForegroundKey(BrushKeys.C1);
            tbOrderPrice.SetForegroundKey(BrushKeys.C1);
            stackTradeInfo = new StackPanel
            {
                Orientation = Orientation.Vertical,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(4, 0, 0, 0)
            };
            stackTradeInfo.Children.Add(tbInstrument);
            stackTradeInfo.Children.Add(tbVolumn);
            stackTradeInfo.Children.Add(tbOrderPrice);
            // Starts checked and as a buy; UpdateTraditionalTradeButtonShowMark later sets IsBuy
            // from the chosen side.
            rbTrade = new BuySellRadioButton
            {
                IsChecked = true,
                IsBuy = true,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                CornerRadius = new CornerRadius(2)
            };
        }

        /// <summary>
        /// Called from MakePriceVolumnControl, so both radio groups exist before any layout method
        /// or BindTraditionalEvents uses them.
        /// </summary>
        private void InitTraditionalPriceVolume()
        {
            // Buy and open start checked, so a fresh board reads as buy to open.
            rbBuy = new BuySellRadioButton
            {
                Content = "买入",
                IsBuy = true,
                IsChecked = true,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                CornerRadius = new CornerRadius(2, 0, 0, 2),
                BorderThickness = new Thickness(1, 1, 0.5, 1)
            };
            // The edge where rbBuy and rbSell meet is 0.5 on each side, so together they draw one
            // 1-pixel line like the outer edges.
            rbSell = new BuySellRadioButton
            {
                Content = "卖出",
                IsBuy = false,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                CornerRadius = new CornerRadius(0, 2, 2, 0),
                BorderThickness = new Thickness(0.5, 1, 1, 1)
            };
            gridBuySellbtn = new Grid();
            gridBuySellbtn.AddColumns(new GridLength[]
            {
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star)
            });
            gridBuySellbtn.AddChildFLight(rbBuy, 0, 0, 1, 1);
            gridBuySellbtn.AddChildFLight(rbSell, 1, 0, 1, 1);

            rbOpen = new BuySellRadioButton
            {
                Content = "开仓",
                IsChecked = true,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                CornerRadius = new CornerRadius(2, 0, 0, 2),
                BorderThickness = new Thickness(1, 1, 1, 1)
            };
            // rbClose has no left or right border; the full borders of rbOpen and rbCloseToday
            // frame it.
            rbClose = new BuySellRadioButton
            {
                Content = "平仓",
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                BorderThickness = new Thickness(0, 1, 0, 1)
            };
            rbCloseToday = new BuySellRadioButton
            {
                Content = "平今",
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                CornerRadius = new CornerRadius(0, 2, 2, 0),
                BorderThickness = new Thickness(1, 1, 1, 1)
            };
            // Three equal columns for open, close and close-today.
            gridClosebtn = new Grid();
            gridClosebtn.AddColumns(new GridLength[]
            {
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star)
            });
            gridClosebtn.AddChildFLight(rbOpen, 0, 0, 1, 1);
            gridClosebtn.AddChildFLight(rbClose, 1, 0, 1, 1);
            gridClosebtn.AddChildFLight(rbCloseToday, 2, 0, 1, 1);
        }


        /// <summary>
        /// Every input that affects the summary or the open price goes through OnMarkBtnChecked.
        /// The lambdas pass null sender and args because the handler reads only the controls'
        /// current state.
        /// </summary>
        private void BindTraditionalEvents()
        {
            inputVolume.ValueChanged += (value) => { OnMarkBtnChecked(null, null); };
            // BindEvents also attaches order-line and ActualOrderPrice handlers to inputPrice, so
            // a single edit runs several handlers.
            inputPrice.TextChanged += (sender, e) => { OnMarkBtnChecked(null, null); };
            rbBuy.Checked += OnMarkBtnChecked;
            rbSell.Checked += OnMarkBtnChecked;
            rbOpen.Checked += OnMarkBtnChecked;
            rbClose.Checked += OnMarkBtnChecked;
            rbCloseToday.Checked += OnMarkBtnChecked;
            // Uses the preview event, so the order is started on the tunnelling mouse-down, before
            // any bubbling handler on rbTrade runs.
            rbTrade.PreviewMouseLeftButtonDown += OnTraditionalTradeButtonMouseDown;
        }


        /// <summary>
        /// Uses the same six gridMain rows as the three-key vertical form, but the price area is a
        /// taller 177 pixels because it also holds the two radio groups.
        /// </summary>
        private void ChangeFormToVerticalTraditional()
        {
            RemoveAllGridChildren();
            #region 竖版基本布局
            // 须保持二级容器gridPriceVolume、gridStop、gridTradeBtn 以 gridMain RowDefinition的设置顺序添加
            gridMain.AddRows(new GridLength[]
            {
                // gridPriceVolume
                new GridLength(_verticalPriceRowMaxHeightTraditional, GridUnitType.Pixel),
                new GridLength(1, GridUnitType.Pixel),

                new GridLength(_verticalStopRowMaxHeight, GridUnitType.Auto),

                new GridLength(1, GridUnitType.Pixel),

                // gridTradeBtn
                new GridLength(_verticalTradeBtnRowMaxHeightTraditional, GridUnitType.Pixel),

                new GridLength(108, GridUnitType.Star), // Tip的高度
            });

            Border borderGridPriceVolumRowline = new Border() { BorderThickness = new Thickness(0, 0, 0, 1), Height = 1 };
            borderGridPriceVolumRowline.SetBorderBrushKey(BrushKeys.F4);
            Border borderGridTradeBtnRowline = new Border() { BorderThickness = new Thickness(0, 0, 0, 1), Height = 1 };
            borderGridTradeBtnRowline.SetBorderBrushKey(BrushKeys.F4);
            gridMain.AddChildFLight(gridPriceVolume, 0, 0, 1, 1);
            gridMain.AddChildFLight(borderGridPriceVolumRowline, 0, 1, 1, 1);
            gridMain.AddChildFLight(borderMiddle, 0, 2, 1, 1);
            gridMain.AddChildFLight(borderGridTradeBtnRowline, 0, 3, 1, 1);
            gridMain.AddChildFLight(gridTradeBtn, 0, 4, 1, 1);
            gridMain.AddChildFLight(gridContractCondition, 0, 5, 1, 1);
            #endregion

            #region gridPriceVolume

            // Rows: 0 account selector, 1 buy/sell pair, 2 open/close group, 3 price and volume
            // side by side. The items in rows 0 to 2 span both columns.
            gridPriceVolume.AddRows(new GridLength[]
            {
                // MultiAccountsControl
                new GridLength(19, GridUnitType.Star), // 包含多账号控件的高度19
           
                // Price
                new GridLength(_minTradeBtnWidthThreeKey, GridUnitType.Star),
                new GridLength(_minTradeBtnWidthThreeKey, GridUnitType.Star),

                //  Volume
                new GridLength(65, GridUnitType.Star) // 价格标签/快捷选择 + 输入框 
            });
            gridPriceVolume.AddColumns(new GridLength[]
            {
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
            });

            gridPriceVolume.ColumnDefinitions[0].MaxWidth = _maxInputWidth;
            gridPriceVolume.ColumnDefinitions[1].MaxWidth = _maxInputWidth;

            gridPriceVolume.Margin = new Thickness(8, 13, 8, 0);
            stackPrice.Margin = new Thickness(0, 0, 4, 0);
            stackVolumn.Margin = new Thickness(4, 0, 0, 0);
            // 12-pixel top margins separate the two radio groups from the rows above them.
            gridBuySellbtn.Margin = new Thickness(0, 12, 0, 0);
            gridClosebtn.Margin = new Thickness(0, 12, 0, 0);
            gridPriceVolume.AddChildFLight(_accountControl, 0, 0, 2, 1);
            gridPriceVolume.AddChildFLight(gridBuySellbtn, 0, 1, 2, 1);
            gridPriceVolume.AddChildFLight(gridClosebtn, 0, 2, 2, 1);
            gridPriceVolume.AddChildFLight(stackPrice, 0, 3, 1, 1);
            gridPriceVolume.AddChildFLight(stackVolumn, 1, 3, 1, 1);

            #endregion

            #region borderMiddle
            // Same precedence as the other layouts: the smart control is set first and replaced by
            // gridStop when the stop flag is set.
            if (_isSmartTradeSettingItemChecked)
            {
                borderMiddle.Child = GetSmartTradeControl();
                GetSmartTradeControl()?.SetHorizontalStyle();
            }
            if (_isStopSettingItemChecked)
            {
                borderMiddle.Child = gridStop;
                // Rows are added without the guard used in CreateVerticalGridStop;
                // RemoveAllGridChildren has just emptied gridStop, so nothing is doubled. Row 2
                // here places the absolute price inputs labelled 价格. When the flag is off,
                // gridStop stays empty, and a later StopSettingClick fills it through
                // CreateVerticalGridStop, which places the price-difference inputs.
                gridStop.AddRows(new GridLength[]
                {
                                    new GridLength(_maxTradeBtnRowHeightTraditional, GridUnitType.Star),

                                    new GridLength(24, GridUnitType.Star),
                                    new GridLength(24, GridUnitType.Star),
                                    new GridLength(24, GridUnitType.Star),
                                    new GridLength(24, GridUnitType.Star),
                                                                        new GridLength(_maxTradeBtnRowHeightTraditional, GridUnitType.Star),
                                    new GridLength(24, GridUnitType.Star),
                                    new GridLength(_maxTradeBtnRowHeightTraditional, GridUnitType.Star),
                });
                gridStop.AddColumns(new GridLength[]
                {
                                    new GridLength(4, GridUnitType.Star),
                                    new GridLength(58, GridUnitType.Pixel),
                                    new GridLength(4, GridUnitType.Star),
                });
                gridStop.ColumnDefinitions[0].MaxWidth = _maxInputWidth;
                gridStop.ColumnDefinitions[2].MaxWidth = _maxInputWidth;
                gridStop.Margin = new Thickness(8, 0, 8, 0);
                // Empties the horizontal dynamic-track panel so CheckDynamicTrack can move to the
                // vertical panel.
                dpHorizontalDynamicTrack.Children.RemoveRange(0, dpHorizontalDynamicTrack.Children.Count);
                PrivotecIcon privotecIcon = new PrivotecIcon("GeometryGroup.BlueAsk")
                {
                    Width = 12,
                    Margin = new Thickness(2, 3, 2, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    ToolTip = "多头动态追踪的触发价=最高价-回撤价差\r\n空头动态追踪的触发价=最低价+回撤价差"
                };
                dpVerticalDynamicTrack.Children.Clear();
                dpVerticalDynamicTrack.AddChildFLight(unitLossProfit.CheckDynamicTrack);
                dpVerticalDynamicTrack.AddChildFLight(privotecIcon);


                TextBlock tbExpectLoss = GetStopMarkTextBlock("跳点", HorizontalAlignment.Center);
                TextBlock tbExpectProfit = GetStopMarkTextBlock("价格", HorizontalAlignment.Center);
                TextBlock tbLossBalance = GetStopMarkTextBlock("盈亏￥", HorizontalAlignment.Center);
                TextBlock tbLossRate = GetStopMarkTextBlock("盈亏%", HorizontalAlignment.Center);
                unitLossProfit.ChangeStyleToVertival();
                gridStop.AddChildFLight(unitLossProfit.CheckLoss, 0, 0, 1, 1);
                gridStop.AddChildFLight(unitLossProfit.CheckProfit, 2, 0, 1, 1);

                gridStop.AddChildFLight(unitLossProfit.NumberStopLossPoint, 0, 1, 1, 1);
                gridStop.AddChildFLight(tbExpectLoss, 1, 1, 1, 1);
                gridStop.AddChildFLight(unitLossProfit.NumberStopProfitPoint, 2, 1, 1, 1);

                gridStop.AddChildFLight(unitLossProfit.DoubleStopLossPrice, 0, 2, 1, 1);
                gridStop.AddChildFLight(tbExpectProfit, 1, 2, 1, 1);
                gridStop.AddChildFLight(unitLossProfit.DoubleStopProfitPrice, 2, 2, 1, 1);

                gridStop.AddChildFLight(unitLossProfit.DoubleStopLossExpected, 0, 3, 1, 1);
                gridStop.AddChildFLight(tbLossBalance, 1, 3, 1, 1);
                gridStop.AddChildFLight(unitLossProfit.DoubleStopProfitExpected, 2, 3, 1, 1);

                gridStop.AddChildFLight(unitLossProfit.DoubleStopLossExpectedRate, 0, 4, 1, 1);
                gridStop.AddChildFLight(tbLossRate, 1, 4, 1, 1);
                gridStop.AddChildFLight(unitLossProfit.DoubleStopProfitExpectedRate, 2, 4, 1, 1);

                gridStop.AddChildFLight(dpVerticalDynamicTrack, 0, 5, 3, 1);
                gridStop.AddChildFLight(unitLossProfit.DoubleTrackUnit, 0, 6, 1, 1);
                gridStop.AddChildFLight(unitLossProfit.DpValid, 0, 7, 3, 1);
            }
            #endregion

            #region gridTradeBtn
            // One column capped at 640 pixels, twice _maxInputWidth, which matches the combined
            // width of the price and volume columns above.
            gridTradeBtn.AddColumns(new GridLength[]
            {
                new GridLength(1, GridUnitType.Star)
            });
            gridTradeBtn.ColumnDefinitions[0].MaxWidth = 2 * _maxInputWidth;

            gridTradeBtn.Margin = new Thickness(8, 12, 8, 0);
            // rbTrade alone fills the 44-pixel trade row, and in this form it carries the full
            // order summary.
            gridTradeBtn.AddChildFLight(rbTrade, 0, 0, 1, 1);
            #endregion

            #region gridContractCondition
            // Same release steps as in the three-key vertical form. The bottom border drops the
            // dock panel, and the dock panel drops the contract TextBlocks before they go into
            // gridContractCondition.
            borderHorizontalBottom.Child = null;
            dpVerticalConditionEntry.Children.RemoveRange(0, dpVerticalConditionEntry.Children.Count);
            gridContractCondition.AddRows(new GridLength[]
               {
                    new GridLength(1, GridUnitType.Auto),
                    new GridLength(1, GridUnitType.Auto),
                    new GridLength(1, GridUnitType.Auto),
                    new GridLength(1, GridUnitType.Star),

               });
            gridContractCondition.Margin = new Thickness(0);
            unitContractInfo.TbContractName.Margin = new Thickness(8, 12, 0, 0);
            unitContractInfo.TbContractInfo.Margin = new Thickness(8, 6, 0, 4);
            unitContractInfo.TbPositionInfo.Margin = new Thickness(8, 0, 0, 0);
            gridContractCondition.AddChildFLight(unitContractInfo.TbContractName, 0, 0, 1, 1);
            gridContractCondition.AddChildFLight(unitContractInfo.TbContractInfo, 0, 1, 1, 1);
            gridContractCondition.AddChildFLight(unitContractInfo.TbPositionInfo, 0, 2, 1, 1);
            #endregion
        }

        /// <summary>
        /// Uses the same gridMain columns as the three-key horizontal form, but its middle row is a
        /// star row of weight 1 where the three-key form uses Auto.
        /// </summary>
        private void ChangeFormToHorizontalTraditional()
        {
            RemoveAllGridChildren();
            #region 横版基本布局
            gridMain.AddRows(new GridLength[]
            {
                // gridPriceVolume
                new GridLength(_horizontalFirstRowMaxHeightTraditional, GridUnitType.Pixel),
                new GridLength(1, GridUnitType.Star),
                new GridLength(28, GridUnitType.Pixel)
            });
            gridMain.AddColumns(new GridLength[]
            {
                new GridLength(_horizontalPriceColumnMaxWidthTraditional, GridUnitType.Star),
                new GridLength(1, GridUnitType.Pixel),

                 new GridLength(386, GridUnitType.Star),

                new GridLength(1, GridUnitType.Pixel),

                new GridLength(_horizontalTradeBtnColumnMaxWidthTraditional, GridUnitType.Star),

                new GridLength(1,GridUnitType.Star),
            });
            gridMain.AddChildFLight(gridPriceVolume, 0, 0, 1, 1);
            gridMain.AddChildFLight(borderMiddle, 2, 0, 1, 1);
            gridMain.AddChildFLight(gridTradeBtn, 4, 0, 1, 1);
            gridMain.AddChildFLight(gridContractCondition, 0, 2, 6, 1);
            gridMain.ColumnDefinitions[0].MaxWidth = _horizontalPriceColumnMaxWidthTraditional;
            gridMain.ColumnDefinitions[4].MaxWidth = _horizontalTradeBtnColumnMaxWidthTraditional;
           
            Border borderPriceVolum1 = new Border() { BorderThickness = new Thickness(1, 0, 0, 0), Width = 1 };
            borderPriceVolum1.SetBorderBrushKey(BrushKeys.F4);
            Border borderPriceVolum2 = new Border() { BorderThickness = new Thickness(1, 0, 0, 0), Width = 1 };
            borderPriceVolum2.SetBorderBrushKey(BrushKeys.F4);
            gridMain.AddChildFLight(borderPriceVolum1, 1, 0, 1, 2);
            gridMain.AddChildFLight(borderPriceVolum2, 3, 0, 1, 2);
            #endregion

            #region gridPriceVolume
            // Star weights of the five rows: account selector 16, buy/sell pair 39, open/close
            // group 44 (from _verticalTradeBtnRowMaxHeightTraditional), price 64, volume 46. The
            // children below go into rows 0 to 4 in that order.
            gridPriceVolume.AddRows(new GridLength[]
            {
                // MultiAccountsControl
                new GridLength(16, GridUnitType.Star),
           
                // Price
                new GridLength(39, GridUnitType.Star),

                // BtnBuySell
                new GridLength(_verticalTradeBtnRowMaxHeightTraditional, GridUnitType.Star),

                // BtnOpen
                new GridLength(64, GridUnitType.Star),

                //  Volume
                new GridLength(46, GridUnitType.Star) // 价格标签/快捷选择 + 输入框 
            });
            gridPriceVolume.Margin = new Thickness(8, 13, 0, 0);
            stackPrice.Margin = new Thickness(0, 0, 8, 0);
            stackVolumn.Margin = new Thickness(0, 0, 8, 0);
            gridBuySellbtn.Margin = new Thickness(0, 12, 8, 0);
            gridClosebtn.Margin = new Thickness(0, 12, 8, 4);
            gridPriceVolume.AddChildFLight(_accountControl, 0, 0, 1, 1);
            gridPriceVolume.AddChildFLight(gridBuySellbtn, 0, 1, 1, 1);
            gridPriceVolume.AddChildFLight(gridClosebtn, 0, 2, 1, 1);
            gridPriceVolume.AddChildFLight(stackPrice, 0, 3, 1, 1);
            gridPriceVolume.AddChildFLight(stackVolumn, 0, 4, 1, 1);

            #endregion

            #region BorderMiddle
            // Smart control first, then gridStop if the stop flag is set. CreateHorizontalGridStop
            // is shared with the three-key mode, so both modes show the same horizontal stop form
            // with price-difference inputs.
            if (_isSmartTradeSettingItemChecked)
            {
                borderMiddle.Child = GetSmartTradeControl();
                GetSmartTradeControl().SetVerticalStyle();
            }

            if (_isStopSettingItemChecked)
            {
                borderMiddle.Child = gridStop;
                CreateHorizontalGridStop();
            }
            #endregion

            #region gridTradeBtn
            gridTradeBtn.Margin = new Thickness(8, 13, 8, 0);
            // Two equal rows: row 0 holds the three summary lines, and row 1 holds rbTrade, capped
            // at 36 pixels so it keeps the proportions of the three-key buttons.
            gridTradeBtn.AddRows(new GridLength[]
            {
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
            });
            gridTradeBtn.RowDefinitions[1].MaxHeight = _maxTradeBtnRowHeightTraditional;
            // stackTradeInfo carries instrument, volume and price text, because in this form
            // rbTrade shows only side and offset.
            gridTradeBtn.AddChildFLight(stackTradeInfo, 0, 0, 1, 1);
            gridTradeBtn.AddChildFLight(rbTrade, 0, 1, 1, 1);
            #endregion

            #region DpVerticalConditionEntry
            gridContractCondition.Margin = new Thickness(0);
            unitContractInfo.TbContractInfo.Margin = new Thickness(0);
            dpVerticalConditionEntry.Children.RemoveRange(0, dpVerticalConditionEntry.Children.Count);
            dpVerticalConditionEntry.VerticalAlignment = VerticalAlignment.Center;

            unitContractInfo.TbContractName.Margin = new Thickness(8, 0, 0, 0);
            unitContractInfo.TbContractInfo.Margin = new Thickness(12, 0, 0, 0);
            unitContractInfo.TbPositionInfo.Margin = new Thickness(12, 0, 0, 0);
            dpVerticalConditionEntry.AddChildFLight(unitContractInfo.TbContractName);
            dpVerticalConditionEntry.AddChildFLight(unitContractInfo.TbContractInfo);
            dpVerticalConditionEntry.AddChildFLight(unitContractInfo.TbPositionInfo);
            borderHorizontalBottom.SetBorderBrushKey(BrushKeys.L1);
            borderHorizontalBottom.Child = dpVerticalConditionEntry;
            gridContractCondition.AddChildFLight(borderHorizontalBottom, 0, 0, 1, 1);
            #endregion
        }

        /// <summary>
        /// Position pushes may come for any account, and only a selected account's push triggers a
        /// refresh. The refresh goes through Dispatcher.InvokeAsync, so the button and contract
        /// updates run on the control's UI thread whatever thread raised the event.
        /// </summary>
        private void OnPositionUpdated(BrokerAccount account, System.Collections.Generic.List<PositionInfo> positionInfos)
        {
            if (!_accountControl.GetSelectedAccounts().Contains(account))
            {
                return;
            }
            Dispatcher.InvokeAsync(() =>
            {
                UpdateTradeButtonPosition();
                unitContractInfo.UpdatePositionDetail();
            });
        }

        /// <summary>
        /// Buy opens with a Buy order and Sell with a Sell order. A Close button takes its side
        /// from its position: a long position closes with Sell, a short one with Buy. A Close
        /// button without a position keeps Sell, and TradeHandleByNormal then looks for a long
        /// position to close.
        /// </summary>
        private async void OnTradeButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is SimpleTradeButton tempBtn)) return;
            TradeButtonType tradeBtnType = tempBtn.ButtonType;
            PositionInfo position = tempBtn.PositionInfo;
            OrderSide orderSide = tempBtn.ButtonType == TradeButtonType.Buy ? OrderSide.Buy : OrderSide.Sell;
            Offset offset = tempBtn.ButtonType == TradeButtonType.Close ? Offset.Close : Offset.Open;
            if (tradeBtnType == TradeButtonType.Close && position != null)
            {
                orderSide = position.PosSide == PosSide.LONG ? OrderSide.Sell : OrderSide.Buy;
            }
            // ButtonAction is passed as the action name, which replaces the default wording in the
            // confirmation dialog.
            ResultInfo resultInfo = await CommonTradeHandle(orderSide, offset, tempBtn.ButtonAction);
            if (resultInfo.IsError)
            {
                MessageTipWindowShow.GlobalTipShow(resultInfo.ErrorMsg, TipIconKeys.Fail);
            }
        }

        /// <summary>
        /// Runs after any change of side, offset, price or volume. It redraws rbTrade, then gives
        /// the stop control the chosen side and the open price that side would get.
        /// </summary>
        private void OnMarkBtnChecked(object sender, RoutedEventArgs e)
        {
            UpdateTraditionalTradeButtonShowMark();
            OrderSide orderSide = rbBuy.IsChecked.Value ? OrderSide.Buy : OrderSide.Sell;
            // 记录买卖方向
            unitLossProfit.OpenOrderSide = orderSide;
            double openPrice = GetRealOpenOrderPrice(orderSide);
            // 实时更新实际价格
            unitLossProfit.OpenPrice = openPrice;
        }

        /// <summary>
        /// Reads the radio buttons at click time: Open if rbOpen is checked, else Close if rbClose
        /// is checked, otherwise CloseToday.
        /// </summary>
        private async void OnTraditionalTradeButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            OrderSide orderSide = rbBuy.IsChecked.Value ? OrderSide.Buy : OrderSide.Sell;
            Offset offset = rbOpen.IsChecked.Value ? Offset.Open : (rbClose.IsChecked.Value ? Offset.Close : Offset.CloseToday);
            ResultInfo resultInfo = await CommonTradeHandle(orderSide, offset);
            if (resultInfo.IsError) MessageTipWindowShow.GlobalTipShow(resultInfo.ErrorMsg, TipIconKeys.Fail);
        }

        private void UpdateTraditionalTradeButtonShowMark()
        {
            OrderSide orderSide = rbBuy.IsChecked.Value ? OrderSide.Buy : OrderSide.Sell;
            Offset offset = rbOpen.IsChecked.Value ? Offset.Open : (rbClose.IsChecked.Value ? Offset.Close : Offset.CloseToday);

            string instrumentContent = CurrentCode.InstrumentId;
            string volumeNum = inputVolume.Text;
            // Uses the same price resolution as order sending, so the "@" figure is the price
            // CommonTradeHandle would submit for this side.
            double price = GetRealOpenOrderPrice(orderSide);
            string volumeContent = volumeNum + "手";
            string orderPriceContent = $"@{price}";

            tbInstrument.Text = instrumentContent;
            tbVolumn.Text = volumeContent;
            tbOrderPrice.Text = orderPriceContent;
            // Sets the button's colour side from the chosen direction, so a sell shows as a sell
            // even though rbTrade started as a buy.
            rbTrade.IsBuy = orderSide == OrderSide.Buy;

            if (IsVerticalForm)
            {
                rbTrade.Content = $"{instrumentContent} {volumeContent} {GetDescription(orderSide)}{GetDescription(offset)} {orderPriceContent}";
            }
            else
            {
                rbTrade.Content = $"{GetDescription(orderSide)}{GetDescription(offset)}";
            }
        }

        /// <summary>
        /// 定义描述属性
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        private string GetDescription(Enum enumValue)
        {
            // Looks up the enum member's field by its name and returns the text of its
            // DescriptionAttribute, or the plain member name when none is declared.
            string str = enumValue.ToString();
            System.Reflection.FieldInfo field = enumValue.GetType().GetField(str);
            object[] objs = field.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);    //获取描述属性
            if (objs.Length == 0)    //当描述属性没有时，直接返回名称
                return str;
            System.ComponentModel.DescriptionAttribute da = (System.ComponentModel.DescriptionAttribute)objs[0];
            return da.Description;   //返回当前描述
        }
        #endregion
    }
}
