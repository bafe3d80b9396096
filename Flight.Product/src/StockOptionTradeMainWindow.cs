/*
 * Hosts StockOptionTradeMainWidget in a window with no caption bar, restores the saved size and
 * position, and records them back into StockOptionUserManager. The constructor sets the main code
 * before creating the widget, then routes the widget's title-bar state request and hotkey action
 * to this window and subscribes to load, close, size and visibility events. Size is stored on
 * every resize, while position is stored only when the window becomes hidden. Trade switch and
 * transfer hotkeys are sent to the quote side as NotifyHotKey messages and are also run locally
 * through HotKeyManager.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Sdk;
using Privotec.Api.Quotes;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Util;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Privotec.Core;
using Jalsavan.Sdk;
using IStockOptionTradeCallerManagerService = Privotec.Interface.IStockOptionTradeCallerManagerService;
using ITradeCallerService = Privotec.Interface.ITradeCallerService;

namespace Flight.Product
{
    public class StockOptionTradeMainWindow : TradeWindow, IHotKeyboardGlobal
    {
        #region 窗体初始化
        private StockOptionTradeMainWidget tradeMainWidget;
        System.Windows.Controls.DockPanel _mainPanel = new DockPanel() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
        private Dictionary<string, Size> _layoutSize;
        public StockOptionTradeMainWindow(bool is_need_resize_border = false) : base(is_need_resize_border)
        {
            base.HideCaptionBar();
            AppManager.GetInstance().StockOptionTradeMainWindow = this;
            _layoutSize = new Dictionary<string, Size>();
            // Runs before the widget is created, so the main code is already settled when the
            // widget builds its content.
            this.SetMainCode();
            this.tradeMainWidget = new StockOptionTradeMainWidget();
            _mainPanel.Children.Add(tradeMainWidget);
            this.tradeMainWidget.SetWindowState += SetWindowState;
            this.Content = _mainPanel;
            this.SizeToContent = SizeToContent.Manual;
            this.DisableDragging();
            this.ResizeMode = ResizeMode.CanResize;
            // The window appears in the taskbar only in the Admin product.
            this.SetShowInTaskbar(ApiController.Instance.ProductType == ProductType.Admin);
            var size = StockOptionUserManager.Current.WindowSize;
            this.Width = size.Width; this.Height = size.Height;
            SetWindowPoint(size);
            this.Loaded += TradeMainWindow_Loaded;
            this.Closing += TradeMainWindow_Closing;
            this.SizeChanged += TradeMainWindow_SizeChanged;
            this.IsVisibleChanged += TradeMainWindow_IsVisibleChanged;
            this.PreviewKeyDownAction += TradeMainWindowHotKey;
            this.tradeMainWidget.PreviewKeyDownAction += TradeMainWindowHotKey;
        }

        private void SetWindowState(WindowState windowState)
        {
            this.WindowState = windowState;
        }

        private void SetWindowPoint(Size size)
        {
            var userPosition = StockOptionUserManager.Current.WindowPoint;
            // The saved point is used if a window of this size fits on screen there. Otherwise the
            // window sits at the working area's left edge with its bottom 100 units above the area
            // bottom, clamped to the top: area bottom 1040 and height 600 give top 340, while
            // height 1000 gives -60 and is raised to the area's Y.
            var isWithinScreen = ScreenHelper.IsPointWithinScreen(userPosition, size.Width, size.Height);
            if (isWithinScreen)
            {
                this.Left = userPosition.X;
                this.Top = userPosition.Y;
            }
            else
            {
                var screen = ScreenHelper.GetDpiAdaptiveWorkingAreaFromHandle(new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle);
                var bottom = screen.Bottom;
                this.Left = screen.X;
                var top = bottom - size.Height - 100;
                this.Top = top < screen.Y ? screen.Y : top;
            }
        }
        #endregion

        #region 窗口事件
        private void TradeMainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible == false)
            {
                RecordWidowsize();
            }
        }
        private void TradeMainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // _layoutSize holds a single entry keyed by the TradeArea name, which is overwritten
            // on each resize.
            if (_layoutSize.ContainsKey(TradeLayoutControlType.TradeArea.ToString()))
            {
                _layoutSize[TradeLayoutControlType.TradeArea.ToString()] = e.NewSize;
            }
            else
            {
                _layoutSize.Add(TradeLayoutControlType.TradeArea.ToString(), e.NewSize);
            }
            StockOptionUserManager.Current.WindowSize = e.NewSize;
        }
        /// <summary>
        /// 快捷键
        /// 属于操作
        /// 全屏和切换标签页面,无需关心焦点，不拦截
        /// 拦截TextboxBase焦点时任何热键
        /// </summary>
        /// <param name="hotkeyEnum"></param>
        /// <param name="o"></param>
        /// <param name="e"></param>
        public void TradeMainWindowHotKey(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            switch (hotkeyEnum)
            {
                case HotkeyEnum.TradeSwitch:
                    // TradeSwitch is ignored while a text box has focus or the window is embedded,
                    // and it acts only in the Trade product. The transfer hotkeys act regardless
                    // of focus, and Handled stops further key processing.
                    if (Keyboard.FocusedElement is TextBoxBase || AppManager.GetInstance().Embed)
                    {
                        return;
                    }
                    if (ApiController.Instance.ProductType == ProductType.Trade)
                    {
                        //需要通知Quote端处理快捷键表
                        ApiController.Instance.SendAsync(MsgType.NotifyHotKey, hotkeyEnum.ToString());
                        HotKeyManager.SendAction(hotkeyEnum);
                        e.Handled = true;
                    }
                    break;
                case HotkeyEnum.NextTransferPage:
                case HotkeyEnum.PrevTransferPage:
                case HotkeyEnum.BankTransfer:
                case HotkeyEnum.TransferHistory:
                    {
                        //需要通知Quote端处理快捷键表
                        ApiController.Instance.SendAsync(MsgType.NotifyHotKey, hotkeyEnum.ToString());
                        HotKeyManager.SendAction(hotkeyEnum);
                        e.Handled = true;
                    }
                    break;
            }
        }
        private void TradeMainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The owner is set on load, so the window is owned by the application's main window,
            // for example when that window is minimized.
            this.Owner = System.Windows.Application.Current.MainWindow;
        }

        private void TradeMainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            tradeMainWidget = null;
        }
        internal void RecordWidowsize()
        {
            // A zero actual size, as before layout, is not saved, but the position is saved
            // regardless.
            if (this.ActualWidth != 0 && this.ActualHeight != 0)
            {
                StockOptionUserManager.Current.WindowSize = new Size(this.ActualWidth, this.ActualHeight);
            }
            StockOptionUserManager.Current.WindowPoint = new System.Windows.Point(this.Left, this.Top);
        }
        #endregion

        private void SetMainCode()
        {
            Code_F newCode = new(StockOptionUserManager.Current.MainCode.DisplayCode);
            var IsLinkCode = StockOptionSettingManager.StockOptionConfig.GeneralSetting.LinkCode;
            // When the product is not Trade, the saved main code is bad, or code linking is off,
            // the main code becomes the first symbol for the main account's counter type. Without
            // an account or symbol it stops with nothing changed.
            if (ApiController.Instance.ProductType != ProductType.Trade || newCode.IsBad || !IsLinkCode)
            {
                var account = AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount();
                if (account == null)
                {
                    return;
                }

                var firstCode = TradeHelper.GetFirstSymbol(TradeExtension.GetCounterType(account));
                if (string.IsNullOrWhiteSpace(firstCode))
                {
                    return;
                }

                MainCodeArgs args = new MainCodeArgs
                {
                    newCode = new Code_F(firstCode)
                };
                ConfigureKeys.SetBasicSettingssProduct(args.newCode.ProductClass);
                StockOptionUserManager.Current.SetMaincodeAction(args);
            }
        }
    }
}
