/*
 * Shows a borderless, draggable dialog for picking a trading gateway: a 30-pixel title bar with a
 * close icon sits above an ApiListWidget that lists the choices. LoadApiInfo passes the counter
 * and current ApiInfo straight to the widget, so it is only usable after the constructor has built
 * the widget. When the widget raises its Close event with an ApiInfo, the dialog sets DialogResult
 * to true and forwards that ApiInfo through Complete. The close icon and Esc set DialogResult to
 * false instead. Every close path runs the Closing handler, which stops the widget.
 */
using Flight.BusinessModule;
using Flight.Product.Controls;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Flight.Base;

namespace Flight.Product
{
    public class NetWorkSelectWindow : TradeWindow
    {
        private DockPanel _dockPaneltTitle;
        private Label _lblSelect;
        private PrivotecIcon _iconClose;
        private ApiListWidget _apiListWidget;
        private Grid _gridMain;

        #region Constructor

        /// <summary>
        /// 选择交易网关的窗口
        /// 构造函数
        /// </summary>
        public NetWorkSelectWindow()
            : base(isMain: false)
        {
            HideCaptionBar();
            EnableDragging();

            // InitControl creates the widget and wires its Close event here, so LoadApiInfo can be
            // called as soon as the constructor returns.
            this.InitControl();

            this.Closing += NetWorkSelectWindow_Closing;
            this.EscCloseWindowEvent += this.EscCloseWindow_Event;
        }

        /// <summary>
        /// 网关窗口关闭时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NetWorkSelectWindow_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            // The null check covers a close that happens before InitControl has assigned the
            // widget.
            if(_apiListWidget is not null)
            {
               _apiListWidget.Stop();
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Raised only when the widget reports a choice, carrying that choice; cancelling through
        /// Esc or the close icon never raises it.
        /// </summary>
        public event Action<ApiInfo> Complete;
        #endregion

        #region Private Event Handlers

        private void EscCloseWindow_Event(object? sender, EventArgs e)
        {
            this.DialogResult = false;
        }
        private void ApiListWidget_Close(ApiInfo apiInfo)
        {
           // Setting DialogResult to true marks the selection as accepted for a caller that opened
           // this window with ShowDialog.
           this.DialogResult = true;
           Complete?.Invoke(apiInfo);
        }

        #endregion

        #region System Bound Event Handlers

        private void IconClose_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DialogResult = false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// 初始化组件
        /// </summary>
        private void InitControl()
        {
            this.Height = 324;
            this.Width = 408;

            this.SetBackgroundKey(BrushKeys.F5);
            _gridMain = new Grid();
            this.Content = _gridMain;

            // Row 0 holds the title bar and row 1 holds the gateway list.
            _gridMain.AddRows(new GridLength(30), new GridLength(274));
            
            var border = new Border { BorderThickness = new Thickness(1) };

            this._lblSelect = new Label() 
            { 
                Content = "交易网关配置", 
                Padding = new Thickness(12, 0, 0, 0), 
                VerticalContentAlignment = VerticalAlignment.Center 
            };
            // The window title reuses the label text so both show the same caption.
            this.Title = _lblSelect.Content.ToString();
            _lblSelect.SetFontSizeKey(FontKeys.Normal);

            this._dockPaneltTitle = new DockPanel()
            {
                Width = 408,
                Height = 30,
            };
            _dockPaneltTitle.SetBackgroundKey(BrushKeys.F3);

            _iconClose = new PrivotecIcon(
                "GeometryGroup.TradeLoginClose",
                BrushKeys.C2,
                BrushKeys.C4)
            {
                Margin = new Thickness(0, 0, 10, 0),
                SizePattern = IconSizePattern.Small,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            _iconClose.MouseDown += IconClose_MouseDown;

            _dockPaneltTitle.AddChild(_lblSelect, Dock.Left);
            _dockPaneltTitle.AddChild(_iconClose, Dock.Right);

            border.Child = _dockPaneltTitle;
            // The arguments follow the column, row, column span, row span order seen in the other
            // windows, so the bordered title bar goes to column 0, row 0.
            _gridMain.AddChildFLight(border, 0, 0, 1, 1);

            this._apiListWidget = new ApiListWidget() { Height = 294, Width = 408 };
            this._apiListWidget.Close += ApiListWidget_Close;
            _gridMain.AddChildFLight(_apiListWidget, 0, 1, 1, 1);
            
        }

        public void LoadApiInfo(Counter counter, ApiInfo apiInfo)
        {
            // The window keeps no state of its own; it hands the data straight to the widget.
            _apiListWidget.LoadApiInfo(counter, apiInfo);
        }



        #endregion
    }
}
