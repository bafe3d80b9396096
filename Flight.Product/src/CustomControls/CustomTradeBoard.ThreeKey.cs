/*
 * Builds the three-key order layout, where buy and sell buttons open positions and one or two
 * close buttons close them. ChangeFormToVerticalThreeKey and ChangeFormToHorizontalThreeKey first
 * call RemoveAllGridChildren, then rebuild gridMain and its sub-grids from nothing, placing the
 * shared controls in fixed cells. CreateVerticalGridStop and CreateHorizontalGridStop fill
 * gridStop only while it has no row definitions. UpdateTradeButtonPosition reads the positions of
 * the selected accounts and sets IsShowCloseShort, whose setter reshapes gridTradeBtn through
 * UpdateBtnCloseVisualTree. UpdateTradeButtonShowPrice and UpdateCloseBtn write the price and
 * close-mode text the buttons show, so the buttons from InitThreeKeyTradeButton must exist before
 * any of these run.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Quote;
using Flight.Sdk;
using Flight.Product.Controls;
using Privotec.Interface;
using Privotec.UI;
using Privotec.UI.Controls;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product.CustomControls
{
    /// <summary>
    /// 三键交易
    /// </summary>
    public partial class CustomTradeBoard
    {
        #region Const
        /// <summary>
        /// Minimum button height applied by GetTradeButton. The traditional layout also derives its
        /// trade-button row from it: 32 + 12 gives 44 pixels.
        /// </summary>
        private const double _minTradeBtnHeightThreeKey = 32;
        /// <summary>
        /// Minimum button width applied by GetTradeButton. The same value also serves as a star
        /// weight of 40, for the dynamic-track row of the horizontal gridStop and for the two
        /// radio-group rows of the vertical traditional price grid, so changing it also reshapes
        /// those rows.
        /// </summary>
        private const double _minTradeBtnWidthThreeKey = 40;

        /// <summary>
        /// Caps each of the two gridTradeBtn columns in vertical form. On a wide board the 2×2
        /// button block stops growing at 640 pixels plus margins, and the extra width stays empty.
        /// </summary>
        private const double _maxTradeBtnColumnWidthThreeKey = 320;

        /// <summary>
        /// Cap for the middle row of gridMain in vertical form while the stop panel is shown.
        /// ShowOrHiddenStopInputs applies it as MaxHeight of row 2, and OnSizeChanged uses it as a
        /// fixed Height for gridStop.
        /// </summary>
        private const double _verticalStopRowMaxHeight = 225;

        /// <summary>
        /// Pixel height of the vertical price/volume row. After the 13-pixel top margin of
        /// gridPriceVolume, 84 pixels remain, which equals the 19 + 65 star weights of its rows, so
        /// each weight is that row's height in pixels.
        /// </summary>
        private const double _verticalPriceRowMaxHeightThreeKey = 97;
        /// <summary>
        /// Pixel height of the gridTradeBtn row in vertical three-key form, which holds the 2×2
        /// block of buttons.
        /// </summary>
        private const double _verticalTradeBtnRowMaxHeightThreeKey = 84;
        /// <summary>
        /// Used instead of _verticalStopRowMaxHeight as the MaxHeight of gridMain row 2 when the
        /// smart-trade panel, not the stop panel, fills the middle row.
        /// </summary>
        private const double _verticalSmartRowMaxHeight = 325;

        //竖版 合计 528

        private const double _horizontalFirstRowMaxHeightThreeKey = 233;
        /// <summary>
        /// Acts both as the star weight of gridMain column 0 (price/volume) in horizontal three-key
        /// form and, through MaxWidth, as that column's hard cap.
        /// </summary>
        private const double _horizontalPriceColumnMaxWidthThreeKey = 162;
        /// <summary>
        /// Star weight and MaxWidth cap of gridMain column 4, which holds the stacked trade buttons
        /// in horizontal form.
        /// </summary>
        private const double _horizontalTradeBtnColumnMaxWidthThreeKey = 106;

        /// <summary>
        /// MaxWidth that ShowOrHiddenStopInputs gives gridMain column 2 when the horizontal middle
        /// column shows gridStop. _horizontalSmartColumnMaxWidth plays the same part for the
        /// smart-trade panel.
        /// </summary>
        private const double _horizontalStopColumnMaxWidth = 1280;
        private const double _horizontalSmartColumnMaxWidth = 1280;
        //横版 合计 265
        #endregion

        #region UI
        private bool _isShowCloseShort;
        /// <summary>
        /// 是否现实开空按钮
        /// </summary>
        public bool IsShowCloseShort
        {
            get => _isShowCloseShort;
            set
            {
                // The visual tree is rebuilt only on a real change. UpdateTradeButtonPosition
                // assigns this property after every position update, and repeated equal values
                // leave gridTradeBtn untouched.
                if (_isShowCloseShort != value)
                {
                    _isShowCloseShort = value;
                    // UpdateBtnCloseVisualTree returns at once before Loaded or on a traditional
                    // board. In those cases only the stored flag changes, and the next full layout
                    // build reads it.
                    UpdateBtnCloseVisualTree();
                }
            }
        }

        /// <summary>
        /// btnBuy and btnSell open positions. When both sides are held, btnClose is tied to the
        /// long position.
        /// </summary>
        private SimpleTradeButton btnBuy;
        private SimpleTradeButton btnSell;
        private SimpleTradeButton btnClose;
        /// <summary>
        /// A second button of type Close. It takes a grid cell only while IsShowCloseShort is true,
        /// and then carries the short position, from which OnTradeButtonMouseDown derives a Buy
        /// order.
        /// </summary>
        private SimpleTradeButton btnCloseShort;
        #endregion

        #region Method
        /// <summary>
        /// Creates the four buttons once. The layout methods only move these same instances between
        /// cells and never create new ones.
        /// </summary>
        private void InitThreeKeyTradeButton()
        {
            btnBuy = GetTradeButton(TradeButtonType.Buy);
            btnSell = GetTradeButton(TradeButtonType.Sell);
            btnClose = GetTradeButton(TradeButtonType.Close);
            btnCloseShort = GetTradeButton(TradeButtonType.Close);
            // Starts hidden. UpdateTradeButtonPosition makes it visible only when long and short
            // positions are held together.
            btnCloseShort.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// All four buttons share one handler, which tells them apart by ButtonType and
        /// PositionInfo.
        /// </summary>
        private void BindThreeKeyEvents()
        {
            btnBuy.MouseLeftButtonDown += OnTradeButtonMouseDown;
            btnSell.MouseLeftButtonDown += OnTradeButtonMouseDown;
            btnClose.MouseLeftButtonDown += OnTradeButtonMouseDown;
            btnCloseShort.MouseLeftButtonDown += OnTradeButtonMouseDown;
        }

        /// <summary>
        /// gridMain gets six stacked rows: 0 price/volume, 1 divider, 2 middle panel, 3 divider, 4
        /// trade buttons, and 5 contract info taking the leftover height. ShowOrHiddenStopInputs
        /// later reads rows 1 and 2 by index, so these positions must not move.
        /// </summary>
        private void ChangeFormToVerticalThreeKey()
        {
            // Clears the definitions and children of all five layout grids. In WPF an element can
            // have only one parent panel, so every shared control must be detached before it is
            // placed again.
            RemoveAllGridChildren();
            #region 竖版基本布局
            // 须保持二级容器gridPriceVolume、gridStop、gridTradeBtn 以 gridMain RowDefinition的设置顺序添加
            gridMain.AddRows(new GridLength[]
            {
                // gridPriceVolume
                new GridLength(_verticalPriceRowMaxHeightThreeKey, GridUnitType.Pixel),
                new GridLength(1, GridUnitType.Pixel),

                // gridStop
                new GridLength(_verticalStopRowMaxHeight, GridUnitType.Auto),

                new GridLength(1, GridUnitType.Pixel),

                // gridTradeBtn
                new GridLength(_verticalTradeBtnRowMaxHeightThreeKey, GridUnitType.Pixel),

                new GridLength(108, GridUnitType.Star) // Tip的高度
            });

            // 竖版中由于gridStop设置Auto会出现gridPriceVolume和gridTradeBtn的分割线偏小的情况，所以固定放置两个border，见需求PGJYMYLKJ9
            Border borderGridPriceVolumRowline = new Border() { BorderThickness = new Thickness(0, 0, 0, 1), Height = 1 };
            borderGridPriceVolumRowline.SetBorderBrushKey(BrushKeys.F4);
            Border borderGridTradeBtnRowline = new Border() { BorderThickness = new Thickness(0, 0, 0, 1), Height = 1 };
            borderGridTradeBtnRowline.SetBorderBrushKey(BrushKeys.F4);
            // As these placements show, the numbers read column, row, column span, row span. Every
            // child sits in column 0 and moves down one row at a time.
            gridMain.AddChildFLight(gridPriceVolume, 0, 0, 1, 1);
            gridMain.AddChildFLight(borderGridPriceVolumRowline, 0, 1, 1, 1);
            gridMain.AddChildFLight(borderMiddle, 0, 2, 1, 1);
            gridMain.AddChildFLight(borderGridTradeBtnRowline, 0, 3, 1, 1);
            gridMain.AddChildFLight(gridTradeBtn, 0, 4, 1, 1);
            // Row 5 is a star row, so the contract-info block takes whatever height the fixed rows
            // above leave over.
            gridMain.AddChildFLight(gridContractCondition, 0, 5, 1, 1);
            #endregion

            #region gridPriceVolume

            // The weights 19 and 65 add up to the 84 pixels left inside the 97-pixel row after its
            // 13-pixel top margin. The account selector therefore gets about 19 pixels and the
            // inputs about 65.
            gridPriceVolume.AddRows(new GridLength[]
            {
                // MultiAccountsControl
                new GridLength(19, GridUnitType.Star), // 包含多账号控件的高度19

                // Price / Volume
                new GridLength(65, GridUnitType.Star)
            });
            gridPriceVolume.AddColumns(new GridLength[]
            {
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
            });
            // Both columns stop at _maxInputWidth (320 pixels), so the price and volume boxes do
            // not stretch across a very wide board.
            gridPriceVolume.ColumnDefinitions[0].MaxWidth = _maxInputWidth;
            gridPriceVolume.ColumnDefinitions[1].MaxWidth = _maxInputWidth;
            gridPriceVolume.Margin = new Thickness(8, 13, 8, 0);
            // Inner margins of 4 on the facing sides leave an 8-pixel gap between the price column
            // and the volume column.
            stackPrice.Margin = new Thickness(0, 0, 4, 0);
            stackVolumn.Margin = new Thickness(4, 0, 0, 0);
            // The account selector spans both columns of row 0, and price and volume share row 1
            // side by side.
            gridPriceVolume.AddChildFLight(_accountControl, 0, 0, 2, 1);
            gridPriceVolume.AddChildFLight(stackPrice, 0, 1, 1, 1);
            gridPriceVolume.AddChildFLight(stackVolumn, 1, 1, 1, 1);
            #endregion

            #region borderMiddle
            // The stop panel has priority: if both flags are true, only gridStop is placed. The
            // smart-trade control is used only when the stop flag is false.
            if (_isStopSettingItemChecked)
            {
                borderMiddle.Child = gridStop;
            }
            else if (_isSmartTradeSettingItemChecked)
            {
                borderMiddle.Child = GetSmartTradeControl();
                // In vertical form the smart-trade control receives its horizontal style, the same
                // pairing that GetSmartTradeControl applies.
                GetSmartTradeControl().SetHorizontalStyle();
            }
            // This call runs whatever the flags are. RemoveAllGridChildren has just emptied
            // gridStop, so the guard inside passes and gridStop is filled even when it is not the
            // middle child, ready for a later StopSettingClick.
            CreateVerticalGridStop();

            #endregion

            #region gridTradeBtn
            // Builds a 2×2 grid: row 0 holds buy in column 0 and sell in column 1, and row 1 holds
            // the close button or buttons.
            gridTradeBtn.AddRows(new GridLength[]
            {
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
            });
            gridTradeBtn.AddColumns(new GridLength[]
            {
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
            });

            // With both columns capped at 320, any width beyond 640 pixels stays empty on the
            // right instead of widening the buttons.
            gridTradeBtn.ColumnDefinitions[0].MaxWidth = _maxTradeBtnColumnWidthThreeKey;
            gridTradeBtn.ColumnDefinitions[1].MaxWidth = _maxTradeBtnColumnWidthThreeKey;

            gridTradeBtn.Margin = new Thickness(8, 12, 4, 0);
            // Margins of 4 on the facing edges give an 8-pixel gap between neighbouring buttons,
            // both across and down.
            btnBuy.Margin = new Thickness(0, 0, 4, 4);
            btnSell.Margin = new Thickness(4, 0, 4, 4);
            btnClose.Margin = new Thickness(0, 4, 4, 0);
            btnCloseShort.Margin = new Thickness(4, 4, 4, 0);
            gridTradeBtn.AddChildFLight(btnBuy, 0, 0, 1, 1);
            gridTradeBtn.AddChildFLight(btnSell, 1, 0, 1, 1);
            // Follows the same rule as the vertical branch of UpdateBtnCloseVisualTree: either two
            // close buttons share row 1, or btnClose alone spans both columns.
            if (IsShowCloseShort)
            {
                gridTradeBtn.AddChildFLight(btnClose, 0, 1, 1, 1);
                gridTradeBtn.AddChildFLight(btnCloseShort, 1, 1, 1, 1);
            }
            else
            {
                gridTradeBtn.AddChildFLight(btnClose, 0, 1, 2, 1);
            }
            #endregion

            #region gridContractCondition
            // Detaches dpVerticalConditionEntry from the bottom border, and the next line frees
            // the contract-info TextBlocks, so they can be added directly to gridContractCondition
            // below.
            borderHorizontalBottom.Child = null;
            dpVerticalConditionEntry.Children.Clear();// 去掉竖版分隔线
            // Three Auto rows hold contract name, contract info and position info, and a final
            // star row absorbs the remaining height.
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
        /// Fills gridStop with the vertical stop form: a loss column, a 58-pixel label column and a
        /// profit column, across eight rows. Because of the RowDefinitions.Count guard, repeated
        /// calls do nothing until RemoveAllGridChildren or RemoveChildrenFromGrid empties gridStop
        /// again.
        /// </summary>
        private void CreateVerticalGridStop()
        {
            #region gridStop(指 CurrentGrid 中的 BorderMiddle下的gridStop,不包含SmartTrade, 下文同)
            if (gridStop.RowDefinitions.Count == 0)
            {
                // Rows from top to bottom: 0 check boxes, 1 tick points, 2 price difference, 3
                // expected amount, 4 expected rate, 5 dynamic-track check box and icon, 6 track
                // unit, 7 validity panel. Every row is star-sized, so 36 and 24 only set
                // proportions.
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
                // Columns 0 and 2 split the free width evenly (weights 4 and 4) around the fixed
                // 58-pixel label column, and both are capped at _maxInputWidth below.
                gridStop.AddColumns(new GridLength[]
                {
                                    new GridLength(4, GridUnitType.Star),
                                    new GridLength(58, GridUnitType.Pixel),
                                    new GridLength(4, GridUnitType.Star),
                });
                gridStop.ColumnDefinitions[0].MaxWidth = _maxInputWidth;
                gridStop.ColumnDefinitions[2].MaxWidth = _maxInputWidth;
                gridStop.Margin = new Thickness(8, 0, 8, 0);
                // Empties the horizontal dynamic-track panel, which may still hold
                // CheckDynamicTrack and DoubleTrackUnit from a horizontal build. They cannot be
                // added to new parents while still attached there.
                dpHorizontalDynamicTrack.Children.RemoveRange(0, dpHorizontalDynamicTrack.Children.Count);
                PrivotecIcon privotecIcon = new PrivotecIcon("GeometryGroup.BlueAsk")
                {
                    Width = 12,
                    Margin = new Thickness(2, 3, 2, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    ToolTip = "多头动态追踪的触发价=最高价-回撤价差\r\n空头动态追踪的触发价=最低价+回撤价差"
                };
                // Also cleared, so that a second run of this branch does not add the check box and
                // a second icon again.
                dpVerticalDynamicTrack.Children.Clear();
                dpVerticalDynamicTrack.AddChildFLight(unitLossProfit.CheckDynamicTrack);
                dpVerticalDynamicTrack.AddChildFLight(privotecIcon);


                // Middle-column labels. The placements below pair each loss input in column 0 with
                // a label in column 1 and the matching profit input in column 2, one measure per
                // row.
                TextBlock tbExpectLoss = GetStopMarkTextBlock("跳点", HorizontalAlignment.Center);
                TextBlock tbExpectProfit = GetStopMarkTextBlock("价差", HorizontalAlignment.Center);
                TextBlock tbLossBalance = GetStopMarkTextBlock("盈亏￥", HorizontalAlignment.Center);
                TextBlock tbLossRate = GetStopMarkTextBlock("盈亏%", HorizontalAlignment.Center);

                // Switches the stop control's own styling before its parts are placed;
                // CreateHorizontalGridStop calls ChangeStyleToHorizontal at the same point.
                unitLossProfit.ChangeStyleToVertival();
                gridStop.AddChildFLight(unitLossProfit.CheckLoss, 0, 0, 1, 1);
                gridStop.AddChildFLight(unitLossProfit.CheckProfit, 2, 0, 1, 1);

                gridStop.AddChildFLight(unitLossProfit.NumberStopLossPoint, 0, 1, 1, 1);
                gridStop.AddChildFLight(tbExpectLoss, 1, 1, 1, 1);
                gridStop.AddChildFLight(unitLossProfit.NumberStopProfitPoint, 2, 1, 1, 1);

                gridStop.AddChildFLight(unitLossProfit.DoubleStopLossPriceDiff, 0, 2, 1, 1);
                gridStop.AddChildFLight(tbExpectProfit, 1, 2, 1, 1);
                gridStop.AddChildFLight(unitLossProfit.DoubleStopProfitPriceDiff, 2, 2, 1, 1);

                gridStop.AddChildFLight(unitLossProfit.DoubleStopLossExpected, 0, 3, 1, 1);
                gridStop.AddChildFLight(tbLossBalance, 1, 3, 1, 1);
                gridStop.AddChildFLight(unitLossProfit.DoubleStopProfitExpected, 2, 3, 1, 1);

                gridStop.AddChildFLight(unitLossProfit.DoubleStopLossExpectedRate, 0, 4, 1, 1);
                gridStop.AddChildFLight(tbLossRate, 1, 4, 1, 1);
                gridStop.AddChildFLight(unitLossProfit.DoubleStopProfitExpectedRate, 2, 4, 1, 1);

                // Rows 5 and 7 span all three columns, while the track unit in row 6 stays in
                // column 0 only.
                gridStop.AddChildFLight(dpVerticalDynamicTrack, 0, 5, 3, 1);
                gridStop.AddChildFLight(unitLossProfit.DoubleTrackUnit, 0, 6, 1, 1);
                gridStop.AddChildFLight(unitLossProfit.DpValid, 0, 7, 3, 1);
            }
            #endregion
        }

        /// <summary>
        /// Horizontal counterpart of CreateVerticalGridStop, with the same empty-grid guard. Column
        /// 0 (66 pixels) holds the check boxes; star columns 1, 3, 5 and 7 each hold a label above
        /// an input, separated by the 8-pixel gap columns 2, 4 and 6.
        /// </summary>
        private void CreateHorizontalGridStop()
        {
            #region gridStop
            if (gridStop.RowDefinitions.Count == 0)
            {
                // Rows: 0 loss labels, 1 loss inputs, 2 dynamic-track strip, 3 a 9-pixel divider,
                // 4 profit labels, 5 profit inputs, 6 a 25-pixel divider, 7 validity panel.
                // UpdateDynamicTrackShow later sets row 7 by index, so it depends on there being
                // eight rows.
                gridStop.AddRows(new GridLength[]
                {
                                     new GridLength(20, GridUnitType.Star),
                                     new GridLength(24, GridUnitType.Star),
                                     new GridLength(_minTradeBtnWidthThreeKey, GridUnitType.Star),
                                     new GridLength(9, GridUnitType.Pixel),

                                     new GridLength(22, GridUnitType.Star),
                                     new GridLength(24, GridUnitType.Star),
                                     new GridLength(25, GridUnitType.Pixel),
                                     new GridLength(16, GridUnitType.Star)
                });
                gridStop.AddColumns(new GridLength[]
                {
                                    new GridLength(66, GridUnitType.Pixel),
                                    new GridLength(1, GridUnitType.Star),
                                    new GridLength(8, GridUnitType.Pixel),
                                    new GridLength(1, GridUnitType.Star),
                                    new GridLength(8, GridUnitType.Pixel),
                                    new GridLength(1, GridUnitType.Star),
                                    new GridLength(8, GridUnitType.Pixel),
                                    new GridLength(1, GridUnitType.Star),
                });
                gridStop.Margin = new Thickness(8, 0, 8, 0);
                // Side margins of -8 let each divider reach past gridStop's own 8-pixel margins,
                // across the full width of the middle area.
                Border borderRowsLine1 = new Border() { BorderThickness = new Thickness(0, 0, 0, 1), Height = 1, Margin = new Thickness(-8, 0, -8, 0) };
                borderRowsLine1.SetBorderBrushKey(BrushKeys.F4);
                Border borderRowsLine2 = new Border() { BorderThickness = new Thickness(0, 0, 0, 1), Height = 1, Margin = new Thickness(-8, 0, -8, 0) };
                borderRowsLine2.SetBorderBrushKey(BrushKeys.F4);
                // Both dividers span all eight columns, one in row 3 and one in row 6.
                gridStop.AddChildFLight(borderRowsLine1, 0, 3, 8, 1);
                gridStop.AddChildFLight(borderRowsLine2, 0, 6, 8, 1);
                PrivotecIcon privotecIcon = new PrivotecIcon("GeometryGroup.BlueAsk")
                {
                    Width = 12,
                    Margin = new Thickness(-2, 0, 2, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    ToolTip = "多头动态追踪的触发价=最高价-回撤价差\r\n空头动态追踪的触发价=最低价+回撤价差"
                };
                // Empties the vertical panel so that CheckDynamicTrack is free to join the
                // horizontal panel.
                dpVerticalDynamicTrack.Children.RemoveRange(0, dpVerticalDynamicTrack.Children.Count);
                dpHorizontalDynamicTrack.Children.Clear();
                dpHorizontalDynamicTrack.AddChildFLight(unitLossProfit.CheckDynamicTrack);
                dpHorizontalDynamicTrack.AddChildFLight(privotecIcon);
                // In this form the track unit sits in the strip beside the check box and icon, not
                // in a grid row of its own.
                dpHorizontalDynamicTrack.AddChildFLight(unitLossProfit.DoubleTrackUnit);

                // Each measure needs two labels, one above the loss input and one above the profit
                // input, because a single TextBlock can occupy only one cell.
                TextBlock tbOneLossStopSkip = GetStopMarkTextBlock("跳点", HorizontalAlignment.Left);
                TextBlock tbOneLossStopPrice = GetStopMarkTextBlock("价差", HorizontalAlignment.Left);
                TextBlock tbOneLossStopProfitLoss = GetStopMarkTextBlock("盈亏￥", HorizontalAlignment.Left);
                TextBlock tbOneLossStopPercent = GetStopMarkTextBlock("盈亏%", HorizontalAlignment.Left);

                TextBlock tbOneProfitStopSkip = GetStopMarkTextBlock("跳点", HorizontalAlignment.Left);
                TextBlock tbOneProfitStopPrice = GetStopMarkTextBlock("价差", HorizontalAlignment.Left);
                TextBlock tbOneProfitStopProfitLoss = GetStopMarkTextBlock("盈亏￥", HorizontalAlignment.Left);
                TextBlock tbOneProfitStopPercent = GetStopMarkTextBlock("盈亏%", HorizontalAlignment.Left);

                unitLossProfit.ChangeStyleToHorizontal();
                // Both check boxes sit in column 0: the loss box on row 1 next to the loss inputs,
                // and the profit box on row 5 next to the profit inputs.
                gridStop.AddChildFLight(unitLossProfit.CheckLoss, 0, 1, 1, 1);
                gridStop.AddChildFLight(unitLossProfit.CheckProfit, 0, 5, 1, 1);
                //第一列
                gridStop.AddChildFLight(unitLossProfit.NumberStopLossPoint, 1, 1, 1, 1);
                gridStop.AddChildFLight(tbOneLossStopSkip, 1, 0, 1, 1);

                gridStop.AddChildFLight(unitLossProfit.NumberStopProfitPoint, 1, 5, 1, 1);
                gridStop.AddChildFLight(tbOneProfitStopSkip, 1, 4, 1, 1);

                //第二列
                gridStop.AddChildFLight(unitLossProfit.DoubleStopLossPriceDiff, 3, 1, 1, 1);
                gridStop.AddChildFLight(tbOneLossStopPrice, 3, 0, 1, 1);

                gridStop.AddChildFLight(unitLossProfit.DoubleStopProfitPriceDiff, 3, 5, 1, 1);
                gridStop.AddChildFLight(tbOneProfitStopPrice, 3, 4, 1, 1);

                //第三列
                gridStop.AddChildFLight(unitLossProfit.DoubleStopLossExpected, 5, 1, 1, 1);
                gridStop.AddChildFLight(tbOneLossStopProfitLoss, 5, 0, 1, 1);
                gridStop.AddChildFLight(unitLossProfit.DoubleStopProfitExpected, 5, 5, 1, 1);
                gridStop.AddChildFLight(tbOneProfitStopProfitLoss, 5, 4, 1, 1);

                //第四列
                gridStop.AddChildFLight(unitLossProfit.DoubleStopLossExpectedRate, 7, 1, 1, 1);
                gridStop.AddChildFLight(tbOneLossStopPercent, 7, 0, 1, 1);
                gridStop.AddChildFLight(unitLossProfit.DoubleStopProfitExpectedRate, 7, 5, 1, 1);
                gridStop.AddChildFLight(tbOneProfitStopPercent, 7, 4, 1, 1);

                // The dynamic-track strip starts at column 1 of row 2 and spans the remaining
                // seven columns.
                gridStop.AddChildFLight(dpHorizontalDynamicTrack, 1, 2, 7, 1);
                gridStop.AddChildFLight(unitLossProfit.DpValid, 0, 7, 8, 1);
            }
            #endregion
        }

        /// <summary>
        /// gridMain gets three rows (a 233-pixel main band, an Auto row, a 28-pixel contract-info
        /// bar) and six columns: 0 price/volume, 1 divider, 2 middle panel, 3 divider, 4 trade
        /// buttons, 5 filler. ShowOrHiddenStopInputs reads columns 1 and 2 by index, so this order
        /// must stay.
        /// </summary>
        private void ChangeFormToHorizontalThreeKey()
        {
            RemoveAllGridChildren();
            #region 横版基本布局
            gridMain.AddRows(new GridLength[]
            {
                new GridLength(_horizontalFirstRowMaxHeightThreeKey, GridUnitType.Pixel),
                new GridLength(1, GridUnitType.Auto),
                new GridLength(28, GridUnitType.Pixel)
            });
            // Columns 0, 2 and 4 are star columns weighted 162, 386 and 106. Columns 0 and 4 are
            // capped at their weights below, and ShowOrHiddenStopInputs caps column 2. Column 5,
            // with weight 1, takes a small share plus whatever the capped columns cannot use.
            gridMain.AddColumns(new GridLength[]
            {
                new GridLength(_horizontalPriceColumnMaxWidthThreeKey, GridUnitType.Star),
                new GridLength(1, GridUnitType.Pixel),

                 new GridLength(386, GridUnitType.Star),

                new GridLength(1, GridUnitType.Pixel),

                new GridLength(_horizontalTradeBtnColumnMaxWidthThreeKey, GridUnitType.Star),

                new GridLength(1,GridUnitType.Star),
            });
            gridMain.AddChildFLight(gridPriceVolume, 0, 0, 1, 1);
            gridMain.AddChildFLight(borderMiddle, 2, 0, 1, 1);
            gridMain.AddChildFLight(gridTradeBtn, 4, 0, 1, 1);
            // The contract-info grid fills row 2 across all six columns.
            gridMain.AddChildFLight(gridContractCondition, 0, 2, 6, 1);
            gridMain.ColumnDefinitions[0].MaxWidth = _horizontalPriceColumnMaxWidthThreeKey;
            gridMain.ColumnDefinitions[4].MaxWidth = _horizontalTradeBtnColumnMaxWidthThreeKey;
           
            // Divider lines for columns 1 and 3, each spanning the two upper rows.
            Border borderPriceVolum1 = new Border() { BorderThickness = new Thickness(1, 0, 0, 0), Width = 1 };
            borderPriceVolum1.SetBorderBrushKey(BrushKeys.F4);
            Border borderPriceVolum2 = new Border() { BorderThickness = new Thickness(1, 0, 0, 0), Width = 1 };
            borderPriceVolum2.SetBorderBrushKey(BrushKeys.F4);
            gridMain.AddChildFLight(borderPriceVolum1, 1, 0, 1, 2);
            gridMain.AddChildFLight(borderPriceVolum2, 3, 0, 1, 2);
            #endregion

            #region gridPriceVolume
            // One column with three fixed rows: 19 pixels for the account selector, 63 for price
            // and 46 for volume.
            gridPriceVolume.AddRows(new GridLength[]
            {
                        // MultiAccountsControl
                        new GridLength(19, GridUnitType.Pixel), // 包含多账号控件的高度19
                        // Price
                        new GridLength(63, GridUnitType.Pixel),// 价格标签/快捷选择 + 输入框
                        //  Volume
                        new GridLength(46, GridUnitType.Pixel) // 价格标签/快捷选择 + 输入框 
            });
            gridPriceVolume.Margin = new Thickness(8, 13, 0, 0);
            stackPrice.Margin = new Thickness(0, 0, 8, 0);
            stackVolumn.Margin = new Thickness(0, 0, 8, 0);
            gridPriceVolume.AddChildFLight(_accountControl, 0, 0, 1, 1);
            gridPriceVolume.AddChildFLight(stackPrice, 0, 1, 1, 1);
            gridPriceVolume.AddChildFLight(stackVolumn, 0, 2, 1, 1);
            #endregion

            #region 设置/智能交易
            // The smart control is placed first and then replaced by gridStop if the stop flag is
            // also set, so gridStop wins here as in the vertical form. In horizontal form the
            // smart control uses its vertical style.
            if (_isSmartTradeSettingItemChecked)
            {
                borderMiddle.Child = GetSmartTradeControl();
                GetSmartTradeControl().SetVerticalStyle();
            }

            if (_isStopSettingItemChecked)
            {
                borderMiddle.Child = gridStop;
                // Unlike the vertical form, gridStop is filled only when it is shown;
                // StopSettingClick fills it later if the stop panel is switched on afterwards.
                CreateHorizontalGridStop();
            }
            #endregion

            #region gridTradeBtn
            gridTradeBtn.Margin = new Thickness(8, 13, 8, 0);
            btnBuy.Margin = new Thickness(0, 0, 0, 12);
            btnSell.Margin = new Thickness(0, 0, 0, 12);
            btnClose.Margin = new Thickness(0, 0, 0, 12);
            btnCloseShort.Margin = new Thickness(0, 0, 0, 12);

            // One column with three equal star rows for buy, sell and close, each with a 12-pixel
            // bottom gap. A fourth row is appended only for btnCloseShort, and
            // UpdateBtnCloseVisualTree repeats this construction.
            gridTradeBtn.AddRows(new GridLength[]
            {
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
            });
            gridTradeBtn.AddChildFLight(btnBuy, 0, 0, 1, 1);
            gridTradeBtn.AddChildFLight(btnSell, 0, 1, 1, 1);
            gridTradeBtn.AddChildFLight(btnClose, 0, 2, 1, 1);
            if (IsShowCloseShort)
            {
                gridTradeBtn.AddRows(new GridLength[]{
                new GridLength(1, GridUnitType.Star)});
                gridTradeBtn.AddChildFLight(btnCloseShort, 0, 3, 1, 1);
            }
            #endregion

            #region gridContractCondition
            gridContractCondition.Margin = new Thickness(0);
            unitContractInfo.TbContractInfo.Margin = new Thickness(0);
            // Frees the contract-info TextBlocks from any earlier parent before they are docked
            // side by side on one line.
            dpVerticalConditionEntry.Children.RemoveRange(0, dpVerticalConditionEntry.Children.Count);
            dpVerticalConditionEntry.VerticalAlignment = VerticalAlignment.Center;

            unitContractInfo.TbContractName.Margin = new Thickness(8, 0, 0, 0);
            unitContractInfo.TbContractInfo.Margin = new Thickness(12, 0, 0, 0);
            unitContractInfo.TbPositionInfo.Margin = new Thickness(12, 0, 0, 0);
            dpVerticalConditionEntry.AddChildFLight(unitContractInfo.TbContractName);
            dpVerticalConditionEntry.AddChildFLight(unitContractInfo.TbContractInfo);
            dpVerticalConditionEntry.AddChildFLight(unitContractInfo.TbPositionInfo);
            // The bar's top border, whose thickness is set in the constructor, separates it from
            // the main band.
            borderHorizontalBottom.SetBorderBrushKey(BrushKeys.L1);
            borderHorizontalBottom.Child = dpVerticalConditionEntry;
            // gridContractCondition has no rows or columns in this form, so the bordered line
            // fills its single cell.
            gridContractCondition.AddChildFLight(borderHorizontalBottom, 0, 0, 1, 1);
            #endregion
        }

        /// <summary>
        /// 平仓按钮（多/空）变化时更新三键布局
        /// </summary>
        private void UpdateBtnCloseVisualTree()
        {
            // Before Loaded there is no layout to patch, and the traditional board puts no close
            // buttons in gridTradeBtn. In both cases the next ChangeForm builds the arrangement
            // from the current IsShowCloseShort.
            if (!IsLoaded)
            {
                return;
            }
            if (_boardType != TradeBoardType.ThreeKey)
            {
                return;
            }
            // The horizontal form clears gridTradeBtn completely, definitions included, because
            // its row count changes between 3 and 4. The vertical form keeps its 2×2 definitions
            // and the buy/sell buttons, and removes only the two close buttons.
            if (!IsVerticalForm)
            {
                RemoveChildrenFromGrid(gridTradeBtn);
            }
            else
            {
                gridTradeBtn.Children.Remove(btnClose);
                gridTradeBtn.Children.Remove(btnCloseShort);
            }
            // Example: when both sides become held in vertical form, btnClose moves to column 0 of
            // row 1 and btnCloseShort fills column 1. When the short side disappears, btnClose
            // alone spans both columns.
            if (IsVerticalForm)
            {
                if (IsShowCloseShort)
                {
                    gridTradeBtn.AddChildFLight(btnClose, 0, 1, 1, 1);
                    gridTradeBtn.AddChildFLight(btnCloseShort, 1, 1, 1, 1);
                    return;
                }
                gridTradeBtn.AddChildFLight(btnClose, 0, 1, 2, 1);
                return;
            }
            // Rebuilds the same three rows and placements as ChangeFormToHorizontalThreeKey, plus
            // a fourth row only for btnCloseShort.
            gridTradeBtn.AddRows(new GridLength[]
            {
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
            });
            gridTradeBtn.AddChildFLight(btnBuy, 0, 0, 1, 1);
            gridTradeBtn.AddChildFLight(btnSell, 0, 1, 1, 1);
            gridTradeBtn.AddChildFLight(btnClose, 0, 2, 1, 1);
            if (IsShowCloseShort)
            {
                gridTradeBtn.AddRows(new GridLength[]{
                new GridLength(1, GridUnitType.Star)});
                gridTradeBtn.AddChildFLight(btnCloseShort, 0, 3, 1, 1);
            }
        }

        /// <summary>
        /// 根据当前持仓更新三键按钮
        /// </summary>
        private void UpdateTradeButtonPosition()
        {
            // Every button starts from direction None and btnCloseShort starts hidden, so each
            // branch below only sets what applies to the current positions.
            btnBuy.Direction = DirectionType.None;
            btnSell.Direction = DirectionType.None;
            btnClose.Direction = DirectionType.None;
            btnCloseShort.Direction = DirectionType.None;
            btnCloseShort.Visibility = Visibility.Collapsed;
            List<BrokerAccount> accounts = _accountControl.GetSelectedAccounts();
            // Positions of all selected accounts are merged and filtered to the current
            // instrument, so with several accounts the list can hold more than one entry per side.
            List<PositionInfo> positions = AppService.TradeDataCenter.GetPositionInfos(accounts).FindAll(a => a.Symbol == CurrentCode.InstrumentId);
            // With no position, the buttons lose their PositionInfo, and setting IsShowCloseShort
            // to false removes the second close button from the layout.
            if (positions == null || positions.Count == 0)
            {
                btnBuy.PositionInfo = null;
                btnSell.PositionInfo = null;
                btnClose.PositionInfo = null;
                btnCloseShort.PositionInfo = null;
                IsShowCloseShort = false;
                return;
            }
            // When long and short are held together, all buttons get direction Both. btnClose and
            // btnBuy carry the first long entry, btnCloseShort and btnSell the first short one,
            // and IsShowCloseShort = true adds the second close button to gridTradeBtn.
            if (positions.Find(x => x.PosSide == PosSide.LONG) != null && positions.Find(x => x.PosSide == PosSide.SHORT) != null)
            {
                btnBuy.Direction = DirectionType.Both;
                btnSell.Direction = DirectionType.Both;
                btnClose.Direction = DirectionType.Both;
                btnCloseShort.Direction = DirectionType.Both;
                btnCloseShort.Visibility = Visibility.Visible;
                btnClose.PositionInfo = positions.Find(r => r.PosSide == PosSide.LONG);
                btnCloseShort.PositionInfo = positions.Find(r => r.PosSide == PosSide.SHORT);
                btnBuy.PositionInfo = positions.Find(r => r.PosSide == PosSide.LONG);
                btnSell.PositionInfo = positions.Find(r => r.PosSide == PosSide.SHORT);
                IsShowCloseShort = true;
                return;
            }
            // Only one side is held, possibly in several entries. The first entry goes to buy,
            // sell and close alike, and the directions stay None. Example: one short position
            // makes btnClose carry it, and OnTradeButtonMouseDown then closes with a Buy order.
            PositionInfo position = positions.FirstOrDefault();
            btnBuy.PositionInfo = position;
            btnSell.PositionInfo = position;
            btnClose.PositionInfo = position;
            IsShowCloseShort = false;
        }

        /// <summary>
        /// 更新三键按钮上显示的价格
        /// </summary>
        private void UpdateTradeButtonShowPrice()
        {
            // The try/finally lets the TAS label below be written even when one of the early
            // returns fires.
            try
            {
                if (QuoteManager.Instance == null)
                {
                    return;
                }
                // Without a quote for the instrument, the buttons keep the prices they showed
                // before.
                if (!QuoteManager.Instance.GetQuoteInfo(CurrentCode.InstrumentId, out Quote.QuoteInfo quoteInfo))
                {
                    return;
                }
                // The last price is only a starting value. Each case below may override it, and
                // the first case that applies returns.
                btnBuy.ShowPrice = quoteInfo.LastPrice;
                btnSell.ShowPrice = quoteInfo.LastPrice;
                // For a TAS contract, both buttons show the pre-settlement price of the future
                // named by GetTASFutureSymbol, whatever price text was typed.
                if (CurrentCode.IsTAS() && QuoteManager.Instance.GetQuoteInfo(CurrentCode.GetTASFutureSymbol(), out Quote.QuoteInfo futureQuoteInfo))
                {
                    btnBuy.ShowPrice = futureQuoteInfo.PreSettlementPx;
                    btnSell.ShowPrice = futureQuoteInfo.PreSettlementPx;
                    return;
                }
                // A typed number comes next: the text "3500" puts 3500 on both buttons.
                if (double.TryParse(inputPrice.Text, out double inputValue))
                {
                    btnBuy.ShowPrice = inputValue;
                    btnSell.ShowPrice = inputValue;
                    return;
                }
                // For the "超价" keyword, buy shows the over-price computed against the short side
                // and sell the one against the long side. GetRealOpenOrderPrice uses the same
                // pairing.
                if (inputPrice.Text.Equals("超价"))
                {
                    btnBuy.ShowPrice = TradeHelper.GetOverPrice(CurrentCode, PosSide.SHORT);
                    btnSell.ShowPrice = TradeHelper.GetOverPrice(CurrentCode, PosSide.LONG);
                    return;
                }
                // Any other text is mapped to an order type, and each side gets its own quote
                // price for that type.
                OrderType orderType = TradeHelper.GetOrderType(inputPrice.Text);
                QuoteManager.Instance.GetOrderQuote(CurrentCode.InstrumentId, orderType, OrderSide.Buy, out double buyPrice);
                btnBuy.ShowPrice = buyPrice;
                QuoteManager.Instance.GetOrderQuote(CurrentCode.InstrumentId, orderType, OrderSide.Sell, out double sellPrice);
                btnSell.ShowPrice = sellPrice;
            }
            finally
            {
                // CodeChangedUpdate calls UpdateCloseBtn right after this method, so on that path
                // the close-mode text replaces this TAS label.
                if (CurrentCode.IsTAS())
                {
                    btnClose.SetExtraContent("TAS结算价");
                    btnCloseShort.SetExtraContent("TAS结算价");
                }
            }
        }

        private void UpdateCloseBtn()
        {
            // Both close buttons show the close order that this contract's setting selects:
            // close-today first, or first opened first closed.
            string extraContent = SettingHelpers.GetIsFirstToday(CurrentCode) ? "（优先平今）" : "（先开先平）";
            btnClose.SetExtraContent(extraContent);
            btnCloseShort.SetExtraContent(extraContent);
        }

        /// <summary>
        /// Creates one button with the three-key minimum size and keeps its IsVerticalForm in step
        /// with the board through LayOutModeChanged. The handler keeps a reference to the button
        /// and stays subscribed while the board lives, so every further call adds another
        /// subscription.
        /// </summary>
        private SimpleTradeButton GetTradeButton(TradeButtonType tradeButtonType)
        {
            SimpleTradeButton btn = new SimpleTradeButton(tradeButtonType)
            {
                MinHeight = _minTradeBtnHeightThreeKey,
                MinWidth = _minTradeBtnWidthThreeKey
            };
            LayOutModeChanged += (bool isVertical) =>
            {
                btn.IsVerticalForm = isVertical;
            };
            return btn;
        }
        #endregion
    }
}
