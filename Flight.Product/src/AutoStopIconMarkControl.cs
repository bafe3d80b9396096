/*
 * Shows a small "止" badge over a trade-mark icon and keeps it visible only while the automatic
 * stop is switched on for the current account and code. The constructor builds the icon and text,
 * then subscribes to the stop-on-open, default-strategy, global loss/profit point and per-variety
 * point settings for both Spot and Futures. Every one of those changes, plus UpdateStatus and
 * ForceCollapsed, funnels into SetVisibility, which asks StopLossOpenOperate.GetAutoStopSwitch for
 * the decision. Dispose removes the same nine subscriptions.
 */
using Jalsavan.Sdk;
using Flight.BusinessModule;
using Flight.Base;
using Privotec.Interface.Rpc;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Privotec.Sdk;
using Privotec.UI;

namespace Flight.Product
{
    /// <summary>
    /// 二线交易界面，表示开仓自动交易的标识
    /// </summary>
    internal class AutoStopIconMarkControl : Border,IDisposable
    {

        /// <summary>
        /// Overrides the switch check: while true the badge stays collapsed even if the automatic
        /// stop is on. Setting it re-evaluates visibility at once.
        /// </summary>
        public bool ForceCollapsed
        {
            get => _isForceCollapsed;
            set
            {
                _isForceCollapsed = value;
                SetVisibility();
            }
        }
        /// <summary>
        /// If the icon has not loaded yet, only the key is stored and OnIconLoaded applies it
        /// later. Fill and hover use the same key, so hovering does not change the colour.
        /// </summary>
        public void SetBackgroundBrushKey(string value)
        {
            _backgroundBrushKey = value;
            if (_iconMarkBackground.IsLoaded)
            {
                _iconMarkBackground.FillResouceKey = _backgroundBrushKey;
                _iconMarkBackground.HoverFillResourceKey = _backgroundBrushKey;
            }
        }

        private BrokerAccount _account;
        private Code_F _code;
        private readonly PrivotecIcon _iconMarkBackground;

        private bool _isForceCollapsed = false;
        public AutoStopIconMarkControl()
        {
            // Starts collapsed and stays so until the first SetVisibility call finds the switch
            // on.
            Visibility = Visibility.Collapsed;
            HorizontalAlignment = HorizontalAlignment.Right;
            VerticalAlignment = VerticalAlignment.Top;
            _iconMarkBackground = new PrivotecIcon("GeometryGroup.TradeAutoStopMark")
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            _iconMarkBackground.SizePattern = IconSizePattern.Size12;
           _iconMarkBackground.Width = 16;
            _iconMarkBackground.Height = 14;
            _iconMarkBackground.Loaded += OnIconLoaded;
            // Added to the Grid after the icon, so the glyph is drawn on top of it in the same
            // cell. The -1 top margin nudges it up inside the 14-high icon.
            var text = new TextBlock
            {
                Text = "止",
                HorizontalAlignment = HorizontalAlignment.Center,
                FontSize = 9,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0,-1,0,0)
            };
            text.SetForegroundKey(BrushKeys.C5);
            var panel = new Grid();
            panel.Children.Add(_iconMarkBackground);
            panel.Children.Add(text);
            Child = panel;
            // Subscribes for both Spot and Futures because the handlers do not know which product
            // class the current code belongs to; any change just re-runs the check.
            AppService.ConfigAccessor.SubscribeTradeSettingProperty<bool>(s => s.StopAutoWhenOpen, ProductClass.Spot,
                OnStopAutoWhenOpenChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty<bool>(s => s.StopAutoWhenOpen, ProductClass.Futures,
                OnStopAutoWhenOpenChanged);

            AppService.ConfigAccessor.SubscribeTradeSettingProperty<StopOrderType>(s => s.StopDefaultStrategy, ProductClass.Spot,
                OnAutoStopDefaultStrategyChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty<StopOrderType>(s => s.StopDefaultStrategy, ProductClass.Futures,
                OnAutoStopDefaultStrategyChanged);

            // The new point values are not passed in; SetVisibility reads everything again through
            // GetAutoStopSwitch.
            AppService.ConfigAccessor.SubscribeTradeSettingProperty<int>(s => s.LossGlobalPoint, ProductClass.Futures, SetVisibility);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty<int>(s => s.LossGlobalPoint, ProductClass.Spot, SetVisibility);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty<int>(s => s.ProfitGlobalPoint, ProductClass.Futures, SetVisibility);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty<int>(s => s.ProfitGlobalPoint, ProductClass.Spot, SetVisibility);
            AppService.ConfigAccessor.Subscribe<TradeSettings, List<VarietyPointRecord>>(s => s.Common.StopLossProfitPointSet, SetVisibility);
        }
        private void OnStopAutoWhenOpenChanged()
        {
            SetVisibility();
        }

        private void OnAutoStopDefaultStrategyChanged()
        {
            SetVisibility();
        }

        /// <summary>
        /// Until this is called, both fields are null and that is what GetAutoStopSwitch receives.
        /// </summary>
        public void UpdateStatus(BrokerAccount account, Code_F code)
        {
            _account = account;
            _code = code;
            SetVisibility();
        }

        /// <summary>
        /// Applies whatever key SetBackgroundBrushKey stored before loading, or the DataRise
        /// default.
        /// </summary>
        private void OnIconLoaded(object sender, RoutedEventArgs e)
        {
            (sender as PrivotecIcon).FillResouceKey = _backgroundBrushKey;
            (sender as PrivotecIcon).HoverFillResourceKey = _backgroundBrushKey;
        }

        private string _backgroundBrushKey = BrushKeys.DataRise;
        private void SetVisibility()
        {
            int lossPoint, profitPoint;
            // The loss and profit points come back as out values but only the boolean result
            // matters here. ForceCollapsed is checked after the switch.
            if (!StopLossOpenOperate.GetAutoStopSwitch(_account, _code, out lossPoint, out profitPoint) || ForceCollapsed)
            {
                Visibility = Visibility.Collapsed;
                return;
            }
            Visibility = Visibility.Visible;
        }


        #region IDisposable Support
        private bool disposedValue = false; // 要检测冗余调用

        /// <summary>
        /// The flag makes a second call do nothing. Each unsubscribe must name the same property,
        /// product class and handler as its subscribe in the constructor, or that handler stays
        /// registered.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<bool>(s => s.StopAutoWhenOpen, ProductClass.Spot, OnStopAutoWhenOpenChanged);
                    AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<bool>(s => s.StopAutoWhenOpen, ProductClass.Futures, OnStopAutoWhenOpenChanged);
                    AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<StopOrderType>(s => s.StopDefaultStrategy, ProductClass.Spot, OnAutoStopDefaultStrategyChanged);
                    AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<StopOrderType>(s => s.StopDefaultStrategy, ProductClass.Futures, OnAutoStopDefaultStrategyChanged);

                    AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<int>(s => s.LossGlobalPoint, ProductClass.Futures, SetVisibility);
                    AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<int>(s => s.LossGlobalPoint, ProductClass.Spot, SetVisibility);
                    AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<int>(s => s.ProfitGlobalPoint, ProductClass.Futures, SetVisibility);
                    AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<int>(s => s.ProfitGlobalPoint, ProductClass.Spot, SetVisibility);
                    AppService.ConfigAccessor.Unsubscribe<TradeSettings, List<VarietyPointRecord>>(s => s.Common.StopLossProfitPointSet, SetVisibility);
                }

                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
