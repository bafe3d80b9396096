using System.Windows;
using System.Windows.Controls.Primitives;
using Drawing.Abstraction.DrawLineToolInterface;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.DrawLineTool;
using Privotec.Util;
using Privotec.Util.PinYin;

namespace Product.FuturePro.Chart
{
    /// <summary>
    /// What the window process hands the draw-line tool (Privotec.DrawLineTool) where it makes its chart: the user,
    /// the theme, its log, HTTP access, time, pinyin, tips and the notify box. Tracking points,
    /// trade data and plan sharing are not handed on; the tool falls back where they are missing.
    /// </summary>
    public class DrawLineToolHost : IDrawLineTool
    {
        /// <summary>
        /// Hands a host to the draw-line tool; the tool merges its styles into the WPF
        /// Application, so this runs once the Application exists: Product.Data's login, before
        /// the layout windows (and their chart groups) are made.
        /// </summary>
        public static DrawLineToolHost HandOn(string userName, bool isDarkTheme)
        {
            var host = new DrawLineToolHost { UserName = userName, IsDarkThemeColor = isDarkTheme };
            DrawLineToolInit.Instance.InitDrawLineTool(host);
            return host;
        }

        public string UserName { get; set; }

        public string RiseBrushKey { get; set; }

        public string FallBrushKey { get; set; }

        public bool IsDarkThemeColor { get; set; }

        public ILogger Logger { get; } = new DrawLineLogger();

        public ICbasController CbasController => null;

        public ITradeDataProvider TradeDataProvider => null;

        public IDrawLinePlanShare DrawLinePlanShare => null;

        public IDrawLineHttpHelper DrawLineHttpHelper { get; } = new ChartDrawLineHttpHelper();

        public Action NewThemeColorChangedHandler { get; set; }

        public IDrawLineTool.PreviewKeyDown PreviewKeyDownHandler { get; set; }

        public IDrawLineTool.DrawLineDataPush DrawlineDataPushHandler { get; set; }

        public DateTime GetCurrentTime() => DateTimeService.ServerTime;

        /// <summary>
        /// Cross-period lines show while the user's switch is on ("true"): read, each time, from the
        /// config.ini the tool itself writes the switch to (users\&lt;user&gt;\DrawLineData).
        /// </summary>
        public bool GetCrossPeriodLineVisible(int periodID) =>
            string.Equals(((DrawLineConfig)new IniConfigPersister<DrawLineConfig>($"users/{UserName}/DrawLineData/config.ini").Load()).Config?.CrossPeriodDrawline, "true", StringComparison.OrdinalIgnoreCase);

        /// <summary>Whether the candle chart's price axis is flipped (the chart settings' KLineAxisOverTurn).</summary>
        public bool GetKLineAxisOverTurn() => AppService.ConfigAccessor.Get<ChartShowConfig>(null)?.KLineAxisOverTurn ?? false;

        public Task<string> GetCookie() => CookieManager.ForceGetCookie();

        public string GetFirstPinYinSpell(string text) => text.GetFirstSpell();

        public void ShowTipOnMainWindow(string tipMessage) => ShowTipOnElement(tipMessage, Application.Current?.MainWindow, PlacementMode.Center);

        public void ShowTipOnElement(string tipMessage, UIElement uIElement, PlacementMode placementMode)
        {
            if (uIElement == null)
                return;
            _ = new Popup { Child = new System.Windows.Controls.ToolTip { Content = tipMessage }, PlacementTarget = uIElement, Placement = placementMode, StaysOpen = false, IsOpen = true };
        }

        public bool ShowNotifyBox(string content, string okContent, string cancelContent, Window ownerWindow) =>
            (ownerWindow != null ? MessageBox.Show(ownerWindow, content, okContent, MessageBoxButton.OKCancel) : MessageBox.Show(content, okContent, MessageBoxButton.OKCancel)) == MessageBoxResult.OK;

        public void UploadErrorInfo(string bussiness, string subname, Exception exception, string logMessage) =>
            APMLogger.AddQuoteExceptionAndLocal(exception, $"{bussiness}.{subname}", logMessage);
    }
}
