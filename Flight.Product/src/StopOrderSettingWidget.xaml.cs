/*
 * Builds a scrollable settings page for stop-loss and take-profit orders, scoped to one
 * ProductClass and one broker account. The constructor lays out a nine-row grid, then fills the
 * combo boxes through SettingHelpers and CondiOrderData, then attaches tooltips and lifecycle
 * handlers. That order matters because InitGrid places the combo box fields in the grid before
 * InitiComboBox passes those same fields to SettingHelpers.CreateSettingComboBox and stores the
 * result back. Most values are bound to config keys by the SettingHelpers factories, while the
 * base-price combo writes through AppService.ConfigAccessor itself. Refresh re-reads stored values
 * into the controls. A first-use hint beside the auto-stop checkbox appears on load and is
 * recorded as seen once it is closed, once the page is hidden, or once the checkbox is ticked
 * successfully.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.CompositeControl.Contorls;
using Privotec.Interface;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Jalsavan.Sdk;

namespace Flight.Product;

/// <summary>
/// Settings page exposed through ISettingPage; every config read and write here passes Product as
/// its scope argument.
/// </summary>
internal class StopOrderSettingWidget : Controls.Widget, ISettingPage, IDisposable
   {
    /// <summary>
    /// Product class used as the scope for all settings on this page; the constructor replaces the
    /// Futures default with its argument.
    /// </summary>
    public ProductClass Product = ProductClass.Futures;

    #region Control

    /// <summary>
    /// Outer scroll host that becomes the widget Content; with a fixed 470 width and the horizontal
    /// bar hidden, wider content is clipped rather than scrolled.
    /// </summary>
    private ScrollViewerNonSpace scrollViewer = new ScrollViewerNonSpace
    {
      VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
      HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden,
      Focusable = true,
      Width = 470,
      HorizontalAlignment = HorizontalAlignment.Left
    };
    /// <summary>
    /// Main layout grid with nine Auto rows and two columns, built in InitGrid; rows 4 and 5 stay
    /// empty when the account has no auto-stop support.
    /// </summary>
    private Grid gridMain = new Grid
    {
      HorizontalAlignment = HorizontalAlignment.Left,
      VerticalAlignment = VerticalAlignment.Stretch,
      Margin = new Thickness(24)
    };

    /// <summary>
    /// Base price selector; unlike the other combos it is filled by hand in InitBasePriceComboBox
    /// and keyed by enum member names.
    /// </summary>
    private ComboBox comboBasePrice = new ComboBox { Height = 24, Width = 150, VerticalContentAlignment = VerticalAlignment.Center };
    /// <summary>
    /// Auto-stop strategy choice; it is placed in the grid only when the account supports auto
    /// stop, but it is initialized and refreshed in either case.
    /// </summary>
    private ComboBox comboAutoStop = new ComboBox { Height = 24, Width = 150, VerticalContentAlignment = VerticalAlignment.Center };
    private ComboBox comboValidCount = new ComboBox { Height = 24, Width = 150, VerticalContentAlignment = VerticalAlignment.Center };
    private ComboBox comboPriceTypeOnLoss = new ComboBox { Height = 24, Width = 150, VerticalContentAlignment = VerticalAlignment.Center };
    private ComboBox comboPriceTypeOnProfit = new ComboBox { Height = 24, Width = 150, VerticalContentAlignment = VerticalAlignment.Center };

    /// <summary>
    /// Opens the modal spread settings dialog through ShowStopOrderSet, which BindEvents wires to
    /// Click.
    /// </summary>
    private Button btnStopTicksSet = new Button
    {
      Content = "止损止盈价差设置",
      MinHeight = 24,
      HorizontalAlignment = HorizontalAlignment.Left,
      VerticalAlignment = VerticalAlignment.Center,
      HorizontalContentAlignment = HorizontalAlignment.Center,
      Margin = new Thickness(0, 5, 0, 5)
    };
    /// <summary>
    /// Help icons; their tooltip texts and timings are set in BindEvents.
    /// </summary>
    private PrivotecIcon iconBasePrice = new PrivotecIcon("GeometryGroup.BlueAsk") { Width = 12, Margin = new Thickness(3, 0, 20, 0), VerticalAlignment = VerticalAlignment.Center };
    private PrivotecIcon iconAutoStop = new PrivotecIcon("GeometryGroup.BlueAsk") { Width = 12, Margin = new Thickness(3, 0, 20, 0), VerticalAlignment = VerticalAlignment.Center };
    private PrivotecIcon iconNotice = new PrivotecIcon("GeometryGroup.BlueAsk") { Width = 12, Margin = new Thickness(3, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };

    /// <summary>
    /// Created in InitGrid by SettingHelpers; cbPositionLine controls whether the two
    /// confirmation-window checkboxes are enabled.
    /// </summary>
    private CheckBox cbPositionLine;
    private CheckBox cbShowCreateWin;
    private CheckBox cbShowMotifyWin;
    /// <summary>
    /// Stays null when the account lacks auto-stop support, which is why RefreshCheckbox and
    /// ShowAutoStopTip check for null.
    /// </summary>
    private CheckBox _cbAutoStop;
    /// <summary>
    /// 止盈止损价差设置界面
    /// </summary>
    private TradeWindow windowStopOrderParamSet;

    /// <summary>
    /// Hint bubble pointing at _cbAutoStop; it stays null until ShowAutoStopTip builds it for the
    /// first time.
    /// </summary>
    private Grid _gridAutoStopTip;
    #endregion

    /// <summary>
    /// Account used both for the auto-stop support check and for the sign-up step in
    /// OnAutoStopChecked.
    /// </summary>
    private readonly BrokerAccount _account;
    public StopOrderSettingWidget(ProductClass productClass, BrokerAccount account)
    {
      this.Product = productClass;
      _account = account;
      // Gives this widget the application's resource dictionary before InitGrid applies the font
      // and brush keys.
      Resources = Application.Current.Resources;
      // InitGrid must run first: it creates the checkboxes and places the combo fields that
      // InitiComboBox then configures, and BindEvents attaches tooltips to icons already in the
      // layout.
      InitGrid();
      InitiComboBox();
      BindEvents();
      scrollViewer.SetBackgroundKey(BrushKeys.F1);
      // The scroll viewer is set as content, and the finished grid is set as its content.
      Content = scrollViewer;
      scrollViewer.Content = gridMain;
    }

    /// <summary>
    /// 执行校内容器的初始化
    /// </summary>
    private void InitGrid()
    {
      this.SetFontSizeKey(FontKeys.Small);
      this.SetBackgroundKey(BrushKeys.F1);
      this.SetForegroundKey(BrushKeys.DataUnchanged);
      // Row use: loss price type (0), profit price type (1), valid period (2), base price (3),
      // auto-stop strategy (4), auto-stop checkbox with notice (5), spread button (6),
      // line-drawing block (7), tips (8).
      gridMain.AddRows(new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto),
                       new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto),
                       new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto));
      // Column 0 sizes to its content and receives the panels added below; column 1 takes the
      // remaining width.
      gridMain.AddColumns(new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Star));
      var textBlockBasePrice = new TextBlock()
      {
        Text = "止损/保本单委托价格",
        VerticalAlignment = VerticalAlignment.Center,
        Margin = new Thickness(0, 0, 10, 0),
        Width = 124,
      };

      var textBlockStopOrderPriceType = new TextBlock()
      {
        Text = "止盈单委托价格",
        VerticalAlignment = VerticalAlignment.Center,
        Margin = new Thickness(0, 0, 10, 0), 
        Width = 124,
      };
      //有效期限
      var textBlockValidCount = new TextBlock()
      {
        Text = "有效期限",
        VerticalAlignment = VerticalAlignment.Center,
        Margin = new Thickness(0, 0, 10, 0),
        Width = 124,
      };

      // Each setting row is a DockPanel holding the label first and the combo docked right;
      // LastChildFill false keeps the combo at its fixed 150 width instead of stretching it.
      var panelType1 = new DockPanel { LastChildFill = false, Margin = new Thickness(0, 5, 0, 5) };
      panelType1.AddChildFLight(textBlockBasePrice);
      panelType1.AddChildFLight(comboPriceTypeOnLoss, Dock.Right);

      var panelType2 = new DockPanel { LastChildFill = false, Margin = new Thickness(0, 5, 0, 5) };
      panelType2.AddChildFLight(textBlockStopOrderPriceType);
      panelType2.AddChildFLight(comboPriceTypeOnProfit, Dock.Right);

      var panelValidCount = new DockPanel { LastChildFill = false, Margin = new Thickness(0, 5, 0, 5) };
      panelValidCount.AddChildFLight(textBlockValidCount);
      panelValidCount.AddChildFLight(comboValidCount, Dock.Right);

      //基准价
      var textBlock = new TextBlock()
      {
        Text = "基准价",
        VerticalAlignment = VerticalAlignment.Center
      };
      var stackPanelBasePrice = new StackPanel()
      {
        Orientation = Orientation.Horizontal,
        Width = 124,
      };
      stackPanelBasePrice.Children.Add(textBlock);
      stackPanelBasePrice.Children.Add(iconBasePrice);

      var panelBasePrice = new DockPanel { LastChildFill = false, Margin = new Thickness(0, 5, 0, 5) };
      panelBasePrice.AddChildFLight(stackPanelBasePrice);
      panelBasePrice.AddChildFLight(comboBasePrice, Dock.Right);

      //新增自动止损止盈
      if (AppService.GetService<IConditionSwitchService>().SupportAutoStop(_account))
      {
        var textBlockAutoStop = new TextBlock()
        {
          Text = "自动止损止盈策略",
          VerticalAlignment = VerticalAlignment.Center,
        };
        var stackPanelAutoStop = new StackPanel()
        {
          Orientation = Orientation.Horizontal,
          Width = 124,
        };
        stackPanelAutoStop.Children.Add(textBlockAutoStop);

        var panelAutoStop = new DockPanel { LastChildFill = false, Margin = new Thickness(0, 5, 0, 5) };
        panelAutoStop.AddChildFLight(stackPanelAutoStop);
        panelAutoStop.AddChildFLight(comboAutoStop, Dock.Right);

        var panelAutoStopAndTip = new StackPanel { Orientation = Orientation.Vertical };

        var panelOpenAutoStop = new DockPanel { LastChildFill = false, Margin = new Thickness(0, 12, 0, 0) };
        // The helper binds this checkbox to the StopAutoWhenOpen key for this product; the Checked
        // handler runs the sign-up step and can undo the tick.
        _cbAutoStop = SettingHelpers.CreateSettingCheckBox("开仓自动止损止盈（套利和套保除外）", new Thickness(0, 0, 0, 0), SettingPageKeys.StopAutoWhenOpen, null, "自动止损止盈", Product);
        _cbAutoStop.Checked += OnAutoStopChecked;
        panelOpenAutoStop.AddChildFLight(_cbAutoStop);
        panelOpenAutoStop.AddChildFLight(iconAutoStop);

        var txtTipAutoStop = new TextBlock { Text = "注意：该设置同时在模拟交易和实盘交易中生效，部分期货公司实盘账号未上线此功能除外（所有交易设置都适用此条款）。请以下单按键的“止”字标识或界面相关文字作为生效依据。因为目前仅部分期货公司支持自动止盈止损，若切换为不支持该功能的账户，即使之前勾选了也不生效；或多个账户同时登录，勾选后也仅针对部分支持该功能的账户生效。", 
          Margin = new Thickness(0, 6, 0, 0), TextWrapping = TextWrapping.Wrap, Width = 433 };
        txtTipAutoStop.SetFontSizeKey(FontKeys.Smaller);
        txtTipAutoStop.SetForegroundKey(BrushKeys.Gray7);

        panelAutoStopAndTip.Children.Add(panelOpenAutoStop);
        panelAutoStopAndTip.Children.Add(txtTipAutoStop);

        gridMain.AddChildFLight(panelAutoStop, 0, 4);
        gridMain.AddChildFLight(panelAutoStopAndTip, 0, 5, 2);
      }

      Grid gridLine = new Grid
      {
        HorizontalAlignment = HorizontalAlignment.Stretch,
        VerticalAlignment = VerticalAlignment.Stretch
      };
      // Four equal star rows, one for the heading and one for each of the three line-drawing
      // checkboxes.
      gridLine.AddRows(new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star));
      var panelline = new StackPanel
      {
        Orientation = Orientation.Horizontal,
        Margin = new Thickness(0, 5, 0, 0),

      };

      var text = new TextBlock { Text = "画线止盈止损", FontSize = 12 };
      panelline.Children.Add(text);
      panelline.Children.Add(iconNotice);

      // The two confirmation checkboxes below only take input while dragging the cost line is on,
      // which SetStopWinEnable enforces.
      cbPositionLine = SettingHelpers.CreateSettingCheckBox("拖动成本线止盈止损", new Thickness(0, 12, 0, 0), Flight.Sdk.ConfigureKeys.DragCostStop, null, null, Product);
      cbShowCreateWin = SettingHelpers.CreateSettingCheckBox("展示创建确认弹窗", new Thickness(24, 12, 0, 0), Flight.Sdk.ConfigureKeys.ShowCreateStopWin, null, "画线止盈止损_创建弹窗提醒", Product);
      cbShowMotifyWin = SettingHelpers.CreateSettingCheckBox("展示改价确认弹窗", new Thickness(24, 12, 0, 0), Flight.Sdk.ConfigureKeys.ShowMotifyStopWin, null, "画线止盈止损_改价弹窗提醒", Product);


      // Called once here so the initial enabled state matches the loaded value before the change
      // handlers are attached.
      SetStopWinEnable();

      cbPositionLine.Checked += CbPositionLine_Checked;
      // Checked and Unchecked share one handler, so the enabled state follows the box in both
      // directions.
      cbPositionLine.Unchecked += CbPositionLine_Checked;

      gridLine.AddChildFLight(panelline, 0, 0);
      gridLine.AddChildFLight(cbPositionLine, 0, 1);
      gridLine.AddChildFLight(cbShowCreateWin, 0, 2);
      gridLine.AddChildFLight(cbShowMotifyWin, 0, 3);


      //创建Tip容器
      var panelTip = new StackPanel
      {
        Orientation = Orientation.Vertical,
        Margin = new Thickness(0, 25, 0, 0)
      };


      panelTip.SetResourceReference(TextBlock.FontSizeProperty, FontKeys.Smaller);
      var text3 = new TextBlock()
      {
        Text = "提示：\r\n1.修改以上设置后仅对后续建立的止损止盈单生效。\r\n2.当使用自定义页面多账户交易功能时，止损止盈设置仅对交易组中具有期权云端\r\n 损盈权限的账户生效。\r\n3.开仓自动止损止盈在开仓委托成交后会自动生成止损止盈单，且止损止盈单都在\r\n云端运行，软件关闭后仍然有效。\r\n4.止损止盈单不保证成交，市价、超价、对手价下单，50%的概率成交在对手价，\r\n与触发价有1个点或更多的交易滑点。\r\n5.止损止盈单触发后，若持仓可用手数不足时，则会在触发条件单后委托失败。"
      };
      text3.SetForegroundKey(BrushKeys.C6);
      var text4 = new TextBlock();

      text4.SetForegroundKey(BrushKeys.C6);
      text4.Inlines.Add("详见：");
      var tbkRiskBook = TradeRiskTipControls.MakeTbkRiskBook();
      tbkRiskBook.Tag = "止盈止损单";
      text4.Inlines.Add(tbkRiskBook);


      panelTip.Children.Add(text3);
      panelTip.Children.Add(text4);

      // The fixed rows are placed last; when auto stop is supported, rows 4 and 5 were already
      // filled above.
      gridMain.AddChildFLight(panelType1, 0, 0);
      gridMain.AddChildFLight(panelType2, 0, 1);
      gridMain.AddChildFLight(panelValidCount, 0, 2);
      gridMain.AddChildFLight(panelBasePrice, 0, 3);
      gridMain.AddChildFLight(btnStopTicksSet, 0, 6);
      gridMain.AddChildFLight(gridLine, 0, 7);
      gridMain.AddChildFLight(panelTip, 0, 8);
    }

    /// <summary>
    /// 初始化所有下拉列表
    /// </summary>
    private void InitiComboBox()
    {

      // The field goes into the helper and is replaced by its return value; the helper binds it to
      // StopOrderPriceType for this product, and the handler attached afterwards only reports the
      // choice.
      comboPriceTypeOnLoss = SettingHelpers.CreateSettingComboBox(comboPriceTypeOnLoss,
        CondiOrderData.GetOrderTypeItems(ConditionType.LimitStop),
        SettingPageKeys.StopOrderPriceType, "止损保本单_委托价格", true,Product);
      comboPriceTypeOnLoss.SelectionChanged += ComboPriceTypeOnLoss_SelectionChanged;

      comboPriceTypeOnProfit = SettingHelpers.CreateSettingComboBox(comboPriceTypeOnProfit,
        CondiOrderData.GetOrderTypeItems(ConditionType.LimitStop),
        SettingPageKeys.StopProfitPriceType, "止盈单_委托价格", true,Product);
      comboPriceTypeOnProfit.SelectionChanged += ComboPriceTypeOnProfit_SelectionChanged;

      // Valid-period choices come from CondiOrderData; Refresh falls back to the last of these
      // items when nothing is stored.
      var validDaysSource = CondiOrderData.GetValidDaysItems();
      comboValidCount = SettingHelpers.CreateSettingComboBox(comboValidCount,
        validDaysSource, SettingPageKeys.StopValidCount, "止损止盈_有效期限", true, Product);

      InitBasePriceComboBox();
      InitAutoStopComboBox();
    }

    //初始化基准价datasouce
    private void InitBasePriceComboBox()
    { 
      // Keys are enum member names and values are the descriptions shown to the user, so
      // SelectedValue can be parsed back with Enum.TryParse in OnComboSelectionchanged.
      Dictionary<string, string> dic = new()
      {
        { LimitStopBasePrice.AskOrBid.ToString(), LimitStopBasePrice.AskOrBid.GetEnumDescription() },
        { LimitStopBasePrice.ProductPrice.ToString(), LimitStopBasePrice.ProductPrice.GetEnumDescription() }
      };
      comboBasePrice.ItemsSource = dic;
      comboBasePrice.SelectedValuePath = "Key";
      comboBasePrice.DisplayMemberPath = "Value";
      // A stored value other than the two offered members falls back to AskOrBid, so the combo
      // does not start without a selection.
      var sbp = AppService.ConfigAccessor.GetTradeSettingProperty(settings => settings.StopBasePrice, Product);
      if (!dic.Keys.Contains(sbp.ToString()))
      {
        sbp = LimitStopBasePrice.AskOrBid;
      }
      comboBasePrice.SelectedValue = sbp.ToString();
      // The handler is attached after the initial SelectedValue is set, so loading the stored
      // value does not write it back.
      comboBasePrice.SelectionChanged += OnComboSelectionchanged;
    }

    //初始化开仓自动止盈止损
    private void InitAutoStopComboBox()
    {
      // Items are plain description strings, and Refresh selects by item, so a stored strategy
      // must equal one of these strings to be selected.
      var list = new List<string>
      {
        StopOrderType.MoveStop.GetEnumDescription(),
        StopOrderType.MoveStopProfit.GetEnumDescription()
      };
      comboAutoStop = SettingHelpers.CreateSettingComboBox(comboAutoStop, list,
      SettingPageKeys.AutoStopDefaultStrategy, "止盈止损策略", true,Product);
    }
    private void BindEvents()
    {
      btnStopTicksSet.Click += ShowStopOrderSet;

      //设置Tip文字
      iconBasePrice.ToolTip = "当最新价与基准价之间的价差达到价差设置中数值时，\n将会触发止损止盈";
      // The tooltip appears at once and stays up while the pointer remains; each help icon below
      // gets the same pair of settings.
      ToolTipService.SetShowDuration(iconBasePrice, int.MaxValue);
      ToolTipService.SetInitialShowDelay(iconBasePrice, 0);

      var tip = new StringBuilder();
      tip.Append("画线止盈止损生成的委托单属于云损盈单：\n");
      tip.Append("1.损盈单不保证成交，50%的概率成交在对价，可能存在1个或多个点差。\n");
      tip.Append("2.损盈单触发后，如果持仓数量不足，交易柜台会拒绝相应交易请求。\n");
      tip.Append("3.损盈单在云端运行，不受软件开启或关闭影响，同时会自动确认结算单。\n");
      tip.Append("4.取消展示创建确认弹窗后，默认以全部持仓可用数发起止盈止损");
      iconNotice.ToolTip = tip.ToString();
      ToolTipService.SetShowDuration(iconNotice, int.MaxValue);
      ToolTipService.SetInitialShowDelay(iconNotice, 0);


      var tip2 = new StringBuilder();
      tip2.Append("1.开仓自动止盈止损支持：手动开仓、反手开仓、画线条件\n单；不支持价格和时间条件单开仓、交易止损开仓、FAK和\nFOK交易指令的开仓。\n");
      tip2.Append("2.开仓自动止盈止损开启后，已设置有效价差的品种开仓成\n交后自动生成止损止盈单。\n");
      tip2.Append("3.止盈止损单默认有效期为永久有效。\n");
      tip2.Append("4.修改参数后，对后续设置的损盈单有效。\n");
      tip2.Append("5.自动开平和两键下单模式不支持开仓自动止盈止损。");
      iconAutoStop.ToolTip = tip2.ToString();
      ToolTipService.SetShowDuration(iconAutoStop, int.MaxValue);
      ToolTipService.SetInitialShowDelay(iconAutoStop, 0);

      // Loaded may show the first-use hint; becoming hidden closes it and records it as seen.
      this.Loaded += OnLoaded;
      IsVisibleChanged += OnVisibleChanged;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // Runs on every Loaded event; the config flag checked inside keeps a dismissed hint from
      // coming back.
      ShowAutoStopTip();
    }

    private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Only the change to hidden is handled; showing the page again does not restore the hint
      // until the next Loaded.
      if (!IsVisible)
      {
        CloseAutoStopTip();
      }
    }

    private void CbPositionLine_Checked(object sender, RoutedEventArgs e)
    {
      SetStopWinEnable();
    }
    /// <summary>
    /// 开启或者关闭二级弹窗
    /// </summary>
    private void SetStopWinEnable()
    {
      // IsChecked is a nullable bool, so an indeterminate state disables both boxes just as
      // unchecked does.
      if (cbPositionLine.IsChecked == true)
      {
        cbShowCreateWin.IsEnabled = true;
        cbShowMotifyWin.IsEnabled = true;
      }
      else
      {
        cbShowCreateWin.IsEnabled = false;
        cbShowMotifyWin.IsEnabled = false;
      }
    }

    private void RefreshCheckbox(CheckBox checkBox, string ConfigurePath, string nodeName = "")
    {
      if (checkBox == null)
      {
        return;
      }

      // Tag holds the config path, joined with "|" and nodeName when one is given; only a
      // case-insensitive "true" stored value checks the box, and any other text unchecks it.
      checkBox.Tag = string.IsNullOrEmpty(nodeName) ? ConfigurePath : ConfigurePath + "|" + nodeName;
      checkBox.IsChecked = SettingManager.Instance.GetValue(ConfigurePath,Product).Equals("true", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// 显示止盈止损价差设置弹出框
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="e"></param>
    private void ShowStopOrderSet(object obj, EventArgs e)
    {
      // A new dialog is created on every click and kept in the field; ShowDialog blocks until the
      // user closes it.
      windowStopOrderParamSet = new TradeWindow(isMain: false)
      {
        Width = 650,
        Height = 600,
        WindowStartupLocation = WindowStartupLocation.CenterOwner,
        Title = "止损止盈价差设置"
      };

      windowStopOrderParamSet.HideCaptionBar();
      // Owning it to the hosting window lets CenterOwner place the dialog over that window.
      windowStopOrderParamSet.Owner = Window.GetWindow(this);

      var stopOrderSettingForComplete = new StopOrderParamSetWidget(Product);
      // The dialog content gets the same product class as this page.
      stopOrderSettingForComplete.UpdateListSource(Product);
      windowStopOrderParamSet.Content = stopOrderSettingForComplete;

      windowStopOrderParamSet.EnableDragging();
      // Marks every double click inside the dialog as handled, so the event does not travel
      // further through the dialog's routing.
      windowStopOrderParamSet.PreviewMouseDoubleClick += (sender, arg) => { arg.Handled = true; };
      windowStopOrderParamSet.ShowDialog();
    }

    /// <summary>
    /// 刷新配置UI，供外部调用
    /// </summary>
    public void Refresh()
    {
      // Re-reads each control from SettingManager; controls that were never created are skipped by
      // the null checks in the helpers.
      RefreshCombobox(comboPriceTypeOnLoss, SettingPageKeys.StopOrderPriceType);
      RefreshCombobox(comboPriceTypeOnProfit, SettingPageKeys.StopProfitPriceType);
      // Valid period falls back to its last item; base price falls back to index 0 and is matched
      // by value because its items are key/value pairs.
      RefreshCombobox(comboValidCount, SettingPageKeys.StopValidCount, comboValidCount.Items.Count - 1);
      RefreshCombobox(comboBasePrice, SettingPageKeys.StopBasePrice, 0, true);
      RefreshCombobox(comboAutoStop, SettingPageKeys.AutoStopDefaultStrategy);


      RefreshCheckbox(_cbAutoStop, SettingPageKeys.StopAutoWhenOpen);
      RefreshCheckbox(cbPositionLine, SettingPageKeys.DragCostStop);
      RefreshCheckbox(cbShowCreateWin, SettingPageKeys.ShowCreateStopWin);
      RefreshCheckbox(cbShowMotifyWin, SettingPageKeys.ShowMotifyStopWin);
    }

    /// <summary>
    /// 刷新某个下拉列表
    /// </summary>
    /// <param name="comboBox">要刷新的下拉控件</param>
    /// <param name="ConfigurePath">写配置用的路径</param>
    /// <param name="defaultIndex">配置文件中没有时默认的选中项</param>
    /// <param name="selectedByVaue">选中是否使用value，默认使用item.</param>
    private void RefreshCombobox(ComboBox comboBox, string ConfigurePath, int defaultIndex = 0, bool selectedByVaue = false)
    {
      if (comboBox == null)
      {
        return;
      }

      // Tag records the config path; setting the base price selection here fires
      // OnComboSelectionchanged, which writes the value back through ConfigAccessor.
      comboBox.Tag = ConfigurePath;
      var val = SettingManager.Instance.GetValue(ConfigurePath,Product);
      if (!string.IsNullOrEmpty(val))
      {
        // Example: a stored "ProductPrice" for base price matches the dictionary Key through
        // SelectedValuePath, while a price type's stored text must equal one of the combo items.
        if (selectedByVaue)
        {
          comboBox.SelectedValue = val;
        }
        else
        {
          comboBox.SelectedItem = val;
        }
      }
      else
      {
        // A null or empty stored value picks defaultIndex; for a valid-period list of four items
        // that is index 3.
        comboBox.SelectedIndex = defaultIndex;
      }
    }

    //基准价选择变化
    private void OnComboSelectionchanged(object sender, SelectionChangedEventArgs e)
    {
      if (sender is ComboBox)
      {
        ComboBox selectBox = (ComboBox)sender;
        // Only SelectedItem is checked for null; a key that does not parse as LimitStopBasePrice
        // writes nothing.
        if (selectBox.SelectedItem == null)
        {
          return;
        }

        if (Enum.TryParse(selectBox.SelectedValue.ToString(), out LimitStopBasePrice defVal))
        {
          AppService.ConfigAccessor.SetTradeSettingProperty(settings => settings.StopBasePrice, defVal,Product);
        }
      }
    }

    /// <summary>
    /// 止盈单-委托价格，CBAS 上报
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ComboPriceTypeOnProfit_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Reports the selected profit price type as a usage event; a cleared selection is not
      // reported.
      if (comboPriceTypeOnProfit.SelectedItem == null) return;
      CbasCenter.SendCbas(4096, FKeyInput.None, FMouseInput.MouseUp, "止盈单", "委托价格", comboPriceTypeOnProfit.SelectedItem.ToString(), "设置");
    }

    /// <summary>
    /// 止损保本单-委托价格，CBAS 上报
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ComboPriceTypeOnLoss_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Same reporting as for the profit combo; a cleared selection sends nothing.
      if (comboPriceTypeOnLoss.SelectedItem == null) return;
      CbasCenter.SendCbas(4096, FKeyInput.None, FMouseInput.MouseUp, "止损保本单", "委托价格", comboPriceTypeOnLoss.SelectedItem.ToString(), "设置");
    }

    private void ShowAutoStopTip()
    {
      // No hint is built when the auto-stop checkbox does not exist, that is, when the account
      // lacks support.
      if (_cbAutoStop == null) return;
      //获取配置中是否是第一次显示关于账户有效性的弹窗
      bool displayWhenOpen = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.AutoStopTipShowSettingPage);
      // CloseAutoStopTip stores false here, so once dismissed the hint is not shown on later
      // loads.
      if (!displayWhenOpen) return;
      if (_gridAutoStopTip == null)
      {
        var stackPanel = new StackPanel { Orientation = Orientation.Horizontal };
        var textBlock = new TextBlock { Text = "勾选后即可开启功能" };
        textBlock.SetForegroundKey(BrushKeys.Gray9);
        textBlock.SetFontSizeKey(FontKeys.Small);
        var icon = new PrivotecIcon("GeometryGroup.CloseBtn")
        {
          SizePattern = IconSizePattern.Small,
          Cursor = Cursors.Hand,
          Margin = new Thickness(5, 0, 0, 0)
        };
        icon.MouseLeftButtonDown += OnLeftButtonDown;

        stackPanel.Children.Add(textBlock);
        stackPanel.Children.Add(icon);

        // Built once and kept; it starts hidden so it does not appear before its position is
        // known.
        _gridAutoStopTip = new HornTipContainer(stackPanel, 165, new Thickness(5, 0, 0, 0))
        {
          Visibility = Visibility.Hidden
        };
        var rowCount = gridMain.RowDefinitions.Count;
        var columnCount = gridMain.RowDefinitions.Count;
        // Added to gridMain as an overlay child; the maximum ZIndex draws it above the row panels.
        gridMain.AddChild(_gridAutoStopTip, 0, columnCount, 0, rowCount);
        Panel.SetZIndex(_gridAutoStopTip, int.MaxValue);
      }
      // Positioning waits until ApplicationIdle so layout has run and TranslatePoint returns the
      // checkbox's real offset in gridMain; the hint then sits 20 pixels below the checkbox's
      // top-left corner.
      Dispatcher.BeginInvoke(() =>
      {
        var point = _cbAutoStop.TranslatePoint(new Point(0, 0), gridMain);
        _gridAutoStopTip.Visibility = Visibility.Visible;
        _gridAutoStopTip.Margin = new Thickness(point.X, point.Y + 20, 0, 0);
      }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
    }

    private async void OnAutoStopChecked(object sender, RoutedEventArgs e)
    {
      // Runs the sign-up process for this account before the tick is accepted; the handler is
      // async void because it is an event handler.
      var result = await StopOrderSign.Process(2, _account);
      if (result.IsError && sender is CheckBox chkbox)
      {
        // Error number -10 shows no message but still unchecks the box; any other error first
        // shows ErrorMsg as a failure tip.
        if (result.ErrorNo != -10)
        {
          MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, TipIconKeys.Fail);
        }
        // Unchecking undoes the tick; returning early leaves the hint as it was.
        chkbox.IsChecked = false; 
        return;
      }

      // On success the hint is closed and recorded as seen.
      CloseAutoStopTip();
    }

    private void OnLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      CloseAutoStopTip();
    }

    private void CloseAutoStopTip()
    {
      if (_gridAutoStopTip == null) return;
      _gridAutoStopTip.Visibility = Visibility.Hidden;
      // Storing false is what stops ShowAutoStopTip on later loads; it is written even when the
      // hint was already hidden.
      AppService.ConfigAccessor.SetProperty<TradeSettings, bool>(s => s.Common.AutoStopTipShowSettingPage, false);
    }

    #region Implementation of IDisposable
    /// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
    public void Dispose()
    {
      // Standard dispose pattern: calls the virtual overload with true, then suppresses
      // finalization.
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
    }
    #endregion
  }
