/*
 * Plays a notification sound each time the trade data center reports a transaction change.
 * Settings come from the stock-option config or from the general trade settings, depending on
 * product class. The single instance's constructor subscribes to the event. If the current account
 * has no StockOptionConfig.json under the users folder, it also sets the option sound type to
 * "柔和".
 */
using Flight.Base;
using Privotec.Interface;
using Privotec.Util;
using Flight.Sdk;
using System;
using System.IO;
using Jalsavan.Sdk;

namespace Flight.BusinessModule
{
    /// <summary>
    /// 交易提示音管理者
    /// </summary>
    public class TradeNotifyManager
    {
        /// <summary>
        /// Lazy creates a single instance on first use, so the event handler is subscribed only
        /// once.
        /// </summary>
        public static TradeNotifyManager Instance => _instance.Value;
        private static readonly Lazy<TradeNotifyManager> _instance = new Lazy<TradeNotifyManager>(() => { return new TradeNotifyManager(); });
        private TradeNotifyManager()
        {
            // The handler is attached once, when the lazily created instance is first built.
            AppService.GetService<ITradeDataCenterService>().TransactionDataChanged += OnTransactionDataChanged;
            //提示音升级调整
            if (!File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users/" + NewProtocol.CurrentToken.Info.Account + "/StockOptionConfig.json")))
            {
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, string>(s => s.GeneralSetting.SoundType, "柔和");
            }
        }

        private void OnTransactionDataChanged(BrokerAccount account, TransactionInfo info)
        {
            // A null transaction is ignored, so no sound plays.
            if (info == null) { return; }
            bool soundNotify = false;
            string soundType;
            // Option and covered option trades use the option settings; every other product class
            // uses the general trade settings.
            switch (info.ProductClass)
            {
                case ProductClass.Options:
                case ProductClass.StockOption:
                    soundNotify = Sdk.StockOptionSettingManager.StockOptionConfig.GeneralSetting.SoundNotify;
                    soundType = Sdk.StockOptionSettingManager.StockOptionConfig.GeneralSetting.SoundType;
                    break;
                default:
                    soundNotify = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.SoundNotify);
                    soundType = AppService.ConfigAccessor.GetProperty<TradeSettings, string>(s => s.Common.SoundType);
                    break;
            }
            // Both settings are read each time; the sound type is used only when notification is
            // switched on.
            if (soundNotify)
            {
                SettingHelpers.PlayNotifySound(soundType);
            }
        }

    }
}
