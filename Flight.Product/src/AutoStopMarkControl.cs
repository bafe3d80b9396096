/*
 * Shows the automatic stop-loss and stop-profit spreads as one or two text labels for the current
 * account and code. Visibility comes from StopLossOpenOperate.GetAutoStopSwitch, and the spread
 * texts are point counts multiplied by the variety's price step. The labels depend on the default
 * stop strategy for the code's product class. The constructor subscribes to the same trade
 * settings for Spot and Futures and routes every change into SetValueVisibility. An Orientation
 * watcher moves the gap between the labels, and Dispose removes all subscriptions and the watcher.
 */
using Jalsavan.Sdk;
using Flight.BusinessModule;
using Flight.Base;
using Privotec.Interface.Rpc;
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product
{
    /// <summary>
    /// 自动止盈止损的标签控件
    /// </summary>
    internal class AutoStopMarkControl : StackPanel,IDisposable
    {
        /// <summary>
        /// Null until UpdateStatus is called. Both are passed unchecked to GetAutoStopSwitch.
        /// </summary>
        private BrokerAccount? _account;
        private Code_F? _code;
        private readonly TextBlock _tbLossPoint;
        private readonly TextBlock _tbProfitPoint;
        public AutoStopMarkControl()
        {
            Visibility = Visibility.Collapsed;
            // Initial texts are overwritten by SetValueVisibility whenever a label is shown.
            _tbLossPoint = new TextBlock()
            {
                Text = "止损价差 0"
            };
            _tbProfitPoint = new TextBlock()
            {
                Text = "止盈价差 0",
                Margin = new Thickness(10,0,0,0)
            };
            Orientation = Orientation.Horizontal;
            Children.Add(_tbLossPoint);
            Children.Add(_tbProfitPoint);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty<bool>(s => s.StopAutoWhenOpen, ProductClass.Spot,
                OnStopAutoWhenOpenChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty<bool>(s => s.StopAutoWhenOpen, ProductClass.Futures,
                OnStopAutoWhenOpenChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty<StopOrderType>(s => s.StopDefaultStrategy, ProductClass.Spot,
                OnAutoStopDefaultStrategyChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty<StopOrderType>(s => s.StopDefaultStrategy, ProductClass.Futures,
                OnAutoStopDefaultStrategyChanged);
            // Changed point values are not passed in; SetValueVisibility recomputes from the
            // switch result.
            AppService.ConfigAccessor.SubscribeTradeSettingProperty<int>(s => s.LossGlobalPoint, ProductClass.Futures, SetValueVisibility);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty<int>(s => s.LossGlobalPoint, ProductClass.Spot, SetValueVisibility);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty<int>(s => s.ProfitGlobalPoint, ProductClass.Futures, SetValueVisibility);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty<int>(s => s.ProfitGlobalPoint, ProductClass.Spot, SetValueVisibility);
            AppService.ConfigAccessor.Subscribe<TradeSettings, List<VarietyPointRecord>>(s => s.Common.StopLossProfitPointSet, SetValueVisibility);
            // StackPanel has no Orientation-changed event, so a descriptor value-changed hook is
            // used. It is removed in Dispose.
            DependencyPropertyDescriptor.FromProperty(OrientationProperty, typeof(AutoStopMarkControl)).AddValueChanged(this, OnOrientationChanged);
        }
        private void OnStopAutoWhenOpenChanged()
        {
            SetValueVisibility();
        }

        private void OnAutoStopDefaultStrategyChanged()
        {
            SetValueVisibility();
        }

        /// <summary>
        /// Re-renders at once for the new pair; null values go straight to GetAutoStopSwitch.
        /// </summary>
        public void UpdateStatus(BrokerAccount? account, Code_F? code)
        {
            _account = account;
            _code = code;
            SetValueVisibility();
        }

        /// <summary>
        /// Keeps a 10-unit gap between the labels: to the left of the profit label when they sit
        /// side by side, above it when stacked.
        /// </summary>
        private void OnOrientationChanged(object sender, EventArgs e)
        {
            if (Orientation == Orientation.Horizontal)
            {
                _tbProfitPoint.Margin = new Thickness(10, 0, 0, 0);
            }
            else
            {
                _tbProfitPoint.Margin = new Thickness(0, 10, 0, 0);
            }
        }

        private void SetValueVisibility()
        {
            int lossPoint, profitPoint;
            // When the switch is off, the whole panel collapses and the label texts keep their old
            // values.
            if (!StopLossOpenOperate.GetAutoStopSwitch(_account, _code, out lossPoint, out profitPoint))
            {
                Visibility = Visibility.Collapsed;
                return;
            }
            Flight.Base.VarietyInfo? varietyInfo;
            // If the variety code is not found, varietyInfo stays null. Both labels then collapse,
            // but the panel itself is still made visible below.
            VarietyManager.VarietyInfos.TryGetValue(_code.GetVarietyCode(), out varietyInfo);
            // The strategy is read for the code's own product class, unlike the subscriptions,
            // which cover both classes.
            var strategy = AppService.GetService<IConfigAccessor>()
                .GetTradeSettingProperty<StopOrderType>(s => s.StopDefaultStrategy, _code.ProductClass);
            // For V3Track only one label is used: the loss points are shown as the tracking spread
            // and the profit label is hidden whatever profitPoint is.
            if (strategy == StopOrderType.V3Track)
            {
                if (lossPoint > 0 && varietyInfo != null)
                {
                    _tbLossPoint.Visibility = Visibility.Visible;
                    // Example: lossPoint 5 with PriceStep 0.2 gives a displayed spread of 1.
                    _tbLossPoint.Text = $"动态追踪价差 {lossPoint * varietyInfo.PriceStep}";
                }
                else
                {
                    _tbLossPoint.Visibility = Visibility.Collapsed;
                }
                _tbProfitPoint.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Each label is shown only for a positive point count; zero or negative hides it
                // independently of the other.
                if (lossPoint > 0 && varietyInfo != null)
                {
                    _tbLossPoint.Visibility = Visibility.Visible;
                    _tbLossPoint.Text = $"止损价差 {lossPoint * varietyInfo.PriceStep}";
                }
                else
                {
                    _tbLossPoint.Visibility = Visibility.Collapsed;
                }

                if (profitPoint > 0 && varietyInfo != null)
                {
                    _tbProfitPoint.Visibility = Visibility.Visible;
                    _tbProfitPoint.Text = $"止盈价差 {profitPoint * varietyInfo.PriceStep}";
                }
                else
                {
                    _tbProfitPoint.Visibility = Visibility.Collapsed;
                }
            }
            // Reached even when both labels are collapsed, so the panel can be visible with no
            // text showing.
            Visibility = Visibility.Visible;
        }

        #region IDisposable Support
        private bool disposedValue = false; // 要检测冗余调用

        /// <summary>
        /// The flag makes repeated calls harmless. The unsubscribe calls mirror the constructor's
        /// subscriptions one for one, including the Orientation watcher.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<bool>(s => s.StopAutoWhenOpen, ProductClass.Spot,
                        OnStopAutoWhenOpenChanged);
                    AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<bool>(s => s.StopAutoWhenOpen, ProductClass.Futures,
                        OnStopAutoWhenOpenChanged);
                    AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<StopOrderType>(s => s.StopDefaultStrategy, ProductClass.Spot,
                        OnAutoStopDefaultStrategyChanged);
                    AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<StopOrderType>(s => s.StopDefaultStrategy, ProductClass.Futures,
                        OnAutoStopDefaultStrategyChanged);
                    AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<int>(s => s.LossGlobalPoint, ProductClass.Futures, SetValueVisibility);
                    AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<int>(s => s.LossGlobalPoint, ProductClass.Spot, SetValueVisibility);
                    AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<int>(s => s.ProfitGlobalPoint, ProductClass.Futures, SetValueVisibility);
                    AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<int>(s => s.ProfitGlobalPoint, ProductClass.Spot, SetValueVisibility);
                    AppService.ConfigAccessor.Unsubscribe<TradeSettings, List<VarietyPointRecord>>(s => s.Common.StopLossProfitPointSet, SetValueVisibility);
                    DependencyPropertyDescriptor.FromProperty(OrientationProperty, typeof(AutoStopMarkControl)).RemoveValueChanged(this, OnOrientationChanged);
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
