/*
 * Adapts a host-supplied IDrawLineTool to the rest of the drawing SDK through one process-wide
 * instance. InitDrawLineTool stores the host object in a static field and subscribes to its theme,
 * data-push and plan-share events, passing each to the matching SDK manager. The other properties
 * and methods read through that static field. While no host is registered they fall back to fixed
 * defaults, to null, or to a logged error, so callers can run before initialization but get
 * reduced results. Creating the instance merges two style dictionaries into the running WPF
 * application's resources.
 */
using Drawing.Abstraction.DrawLineToolInterface;
using Privotec.Core;
using Privotec.DrawLineTool.MeasurementTool;
using Privotec.DrawLineTool.MVVM;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.UIControl;
using Privotec.DrawLineTool.Util;
using GalvoLin.Abstraction.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Privotec.DrawLineTool
{
    public class DrawLineToolInit : IDrawLineToolInit
    {
        /// <summary>
        /// Created during type initialization, so the private constructor runs the first time any
        /// static member is touched. Application.Current must already exist then, or the resource
        /// merge throws.
        /// </summary>
        private static DrawLineToolInit DrawLineToolInstance = new DrawLineToolInit();
        /// <summary>
        /// Static, so every reader in the process sees the last tool passed to InitDrawLineTool. A
        /// later call replaces it, and this class does not unsubscribe from the earlier tool.
        /// </summary>
        private static IDrawLineTool DrawLineTool;

        private string _cookie;

        /// <summary>
        /// Reported until SetProductInfo replaces both this and Version.
        /// </summary>
        public string ProductName { get; set; } = "futures-pc";

        public string Version { get; set; } = string.Empty;

        /// <summary>
        /// Logs an error on every read while there is no host or the host's name is empty, and
        /// returns an empty string rather than null.
        /// </summary>
        internal string UserName
        {
            get
            {
                if (DrawLineTool != null && !string.IsNullOrEmpty(DrawLineTool.UserName)) { return DrawLineTool.UserName; }
                LogHelper.Quote.LogError("User Name has not been set, and it is necessary to set a username in order for the SDK to function properly!");
                return string.Empty;
            }
        }

        /// <summary>
        /// Falls back to the SDK's own rise brush key when the host gives none or an empty one;
        /// FallBrushKey below follows the same rule.
        /// </summary>
        internal string RiseBrushKey
        {
            get
            {
                if (DrawLineTool != null && !string.IsNullOrEmpty(DrawLineTool.RiseBrushKey)) { return DrawLineTool.RiseBrushKey; }
                return BrushKeys.CandleRise;
            }
        }

        internal string FallBrushKey
        {
            get
            {
                if (DrawLineTool != null && !string.IsNullOrEmpty(DrawLineTool.FallBrushKey)) { return DrawLineTool.FallBrushKey; }
                return BrushKeys.CandleFall;
            }
        }

        /// <summary>
        /// A dark theme is assumed until a host is set.
        /// </summary>
        internal bool IsDarkThemeColor
        {
            get
            {
                return DrawLineTool == null ? true : DrawLineTool.IsDarkThemeColor;
            }
        }

        /// <summary>
        /// False before init; afterwards the host is asked on every read, so the value is never
        /// cached here.
        /// </summary>
        internal bool KLineAxisOverTurn
        {
            get
            {
                return DrawLineTool == null ? false : DrawLineTool.GetKLineAxisOverTurn();
            }
        }

        /// <summary>
        /// The four service properties here share one pattern: they return the host's object when
        /// both the host and the object exist, and otherwise log an error and return null. Callers
        /// must null-check the result.
        /// </summary>
        public ICbasController CbasController
        {
            get
            {
                if (DrawLineTool != null && DrawLineTool.CbasController != null) { return DrawLineTool.CbasController; }
                LogHelper.Quote.LogError("The drawing tool has not set up the sending of tracking points, so the sdk cannot be used properly!");
                return null;
            }
        }

        public ILogger Logger
        {
            get
            {
                if (DrawLineTool != null && DrawLineTool.Logger != null) { return DrawLineTool.Logger; }
                LogHelper.Quote.LogError("The drawing tool has not set up the logging, so the sdk cannot be used properly!");
                return null;
            }
        }

        public IDrawLinePlanShare DrawLinePlanShare
        {
            get
            {
                if (DrawLineTool != null && DrawLineTool.DrawLinePlanShare != null) { return DrawLineTool.DrawLinePlanShare; }
                LogHelper.Quote.LogError("The drawing tool has not set up the draw line sharing, so the sdk cannot be used properly!");
                return null;
            }
        }

        public IDrawLineHttpHelper HttpHelper
        {
            get
            {
                if (DrawLineTool != null && DrawLineTool.DrawLineHttpHelper != null) { return DrawLineTool.DrawLineHttpHelper; }
                LogHelper.Quote.LogError("The drawing tool has not set up the http util, so the sdk cannot be used properly!");
                return null;
            }
        }

        /// <summary>
        /// Private, and the class creates it only in DrawLineToolInstance, so the two pack-URI
        /// style dictionaries are merged once per process.
        /// </summary>
        private DrawLineToolInit()
        {
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://Application:,,,/Privotec.DrawLineTool;component/UIBase/Styles/DatePickerStyle.xaml") });
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://Application:,,,/Privotec.DrawLineTool;component/UIBase/Styles/DrawlineStylesResource.xaml") });
        }

        public static DrawLineToolInit Instance
        {
            get { return DrawLineToolInstance; }
        }

        /// <summary>
        /// On null input, the field is set to null and the next subscription throws. After a
        /// successful call, the fallbacks in the members below stop applying.
        /// </summary>
        public void InitDrawLineTool(IDrawLineTool drawLineTool)
        {
            DrawLineTool = drawLineTool;
            DrawLineTool.NewThemeColorChangedHandler += DrawLineTool_NewThemeColorChangedHandler;
            DrawLineTool.DrawlineDataPushHandler += DrawLineTool_DrawlineDataPushHandler;
            // Plan-share events are wired only if the host has a share service at this moment; a
            // service assigned later is not subscribed.
            if (drawLineTool.DrawLinePlanShare != null)
            {
                drawLineTool.DrawLinePlanShare.AppliedPeriodChangedHandler += DrawLineShare_AppliedPeriodChangedHandler;
                drawLineTool.DrawLinePlanShare.OpenSherePlanManagerWindowHandler += DrawLineShare_OpenSharePlanManagerHandler;
                drawLineTool.DrawLinePlanShare.UpdateSubscribedPlanHandler += DrawLineShare_UpdateSubscribedPlanHandler;
            }
        }

        public void SetProductInfo(string productName, string version)
        {
            this.ProductName = productName;
            this.Version = version;
        }

        /// <summary>
        /// On a host theme change, SDK theme listeners are refreshed and the measure button is
        /// unchecked.
        /// </summary>
        private void DrawLineTool_NewThemeColorChangedHandler()
        {
            Theme.RaiseThemeColorChanged();
            MeasureToolManager.GetInstance().MeasureBtnIsChecked = false;
        }

        /// <summary>
        /// The raw push string goes unchanged to the cloud storage manager, which does the parsing.
        /// </summary>
        private void DrawLineTool_DrawlineDataPushHandler(string pushData)
        {
            DrawlineCloudStorageManager.GetInstance().AcceptServerPushData(pushData);
        }

        private void DrawLineShare_AppliedPeriodChangedHandler()
        {
            PlanManagerVM.GetInstance().InitSelectedPeriods();
        }

        /// <summary>
        /// 跳转到分享页面
        /// </summary>
        /// <param name="marketId"></param>
        /// <param name="stockCode"></param>
        /// <param name="period"></param>
        private void DrawLineShare_OpenSharePlanManagerHandler(string marketId, string stockCode, string period)
        {
            // The loop breaks after the first control, so only the first registered
            // DrawLineControl opens the window. With no controls registered, nothing happens.
            foreach (DrawLineControl drawLineControl in DrawlineManager.GetInstance().DrawLineControls)
            {
                drawLineControl.OpenSharePlanManagerWindow(marketId, stockCode, period);
                break;
            }
        }

        private bool DrawLineShare_UpdateSubscribedPlanHandler(string market, string code, string periodID, long oldShareID, long newShareID)
        {
            // Dispatcher.Invoke runs the update synchronously on the UI thread, so the raising
            // thread blocks until it finishes. The method returns true whatever the update did.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                DrawlinePlanShareManager.GetInstance().UpdateSubscibedPlan(market, code, periodID, oldShareID, newShareID);
            }));
            return true;
        }

        internal async Task<TradeTimeSpanCollection> GetTradeTimeAsync(Security security)
        {
            // Returns null when there is no host or no trade data provider, so callers must handle
            // a missing trade-time collection.
            if (DrawLineTool != null && DrawLineTool.TradeDataProvider != null)
            {
                return await DrawLineTool.TradeDataProvider.GetTradeTimeHandlerAsync(security);
            }
            return null;
        }

        internal DateTime GetCurrentTime()
        {
            // The local machine clock is used only before a host exists; after that the host's
            // clock decides.
            if (DrawLineTool != null)
            {
                return DrawLineTool.GetCurrentTime();
            }
            return DateTime.Now;
        }

        internal bool GetCrossPeriodLineVisible(int periodID)
        {
            // Cross-period lines count as visible for every period until a host is set.
            return DrawLineTool == null ? true : DrawLineTool.GetCrossPeriodLineVisible(periodID);
        }

        internal List<PeriodInformation> GetSelectedPeriodsList(Market market)
        {
            // Goes through the DrawLinePlanShare property, so a missing service also writes an
            // error log entry before null is returned.
            if (DrawLinePlanShare != null)
            {
                return DrawLinePlanShare.GetSelectedPeriodsList(market);
            }
            return null;
        }

        internal async Task<double> GetPriceStepAsync(Security security)
        {
            // Without a provider, the price step falls back to 0.01 here and the trade unit falls
            // back to 1 in GetTradeUnitAsync.
            if (DrawLineTool != null && DrawLineTool.TradeDataProvider != null)
            {
                return await DrawLineTool.TradeDataProvider.GetPriceStepHandlerAsync(security);
            }
            return 0.01;
        }

        internal async Task<double> GetTradeUnitAsync(Security security)
        {
            if (DrawLineTool != null && DrawLineTool.TradeDataProvider != null)
            {
                return await DrawLineTool.TradeDataProvider.GetTradeUnitHandlerAsync(security);
            }
            return 1;
        }

        public string GetFirstPinYinSpell(string text)
        {
            // Null or empty text returns an empty string without asking the host, and so does a
            // missing host.
            if (!string.IsNullOrEmpty(text))
            {
                if (DrawLineTool != null)
                {
                    return DrawLineTool.GetFirstPinYinSpell(text);
                }
            }
            return string.Empty;
        }

        internal void InvokePreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The ?. only covers a host without a key handler. DrawLineTool is read without a null
            // check, so this method must be called after InitDrawLineTool.
            DrawLineTool.PreviewKeyDownHandler?.Invoke(sender, e);
        }

        internal void ShowTipOnMainWindow(string msg)
        {
            if (DrawLineTool != null)
            {
                DrawLineTool.ShowTipOnMainWindow(msg);
            }
        }

        internal void ShowTip(string content, UIElement uIElement, PlacementMode placementMode)
        {
            if (DrawLineTool != null)
            {
                DrawLineTool.ShowTipOnElement(content, uIElement, placementMode);
            }
        }

        internal bool ShowNotifyBox(string text, string okContent, string cancelContent, Window ownerWindow = null)
        {
            // Without a host it returns false and shows nothing.
            return DrawLineTool != null && DrawLineTool.ShowNotifyBox(text, okContent, cancelContent, ownerWindow);
        }

        internal void UploadException(string bussiness, string subname, Exception exception, string logMessage = "")
        {
            // Error reports are dropped when no host is set.
            if (DrawLineTool != null)
            {
                DrawLineTool.UploadErrorInfo(bussiness, subname, exception, logMessage);
            }
        }
    }
}
