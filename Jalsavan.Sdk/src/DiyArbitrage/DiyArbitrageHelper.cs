/*
 * Static helpers for the DIY arbitrage feature. They wrap codes as securities in the UUAM market
 * and gate arbitrage quotes and trading on operation configs, with trading also needing quotes.
 * They also compare lists by position, find or create a per-account settings folder, and write one
 * typed setting into DiyArbitrageSettingConfig through the app config accessor.
 */
using System.Collections.Generic;
using System.IO;
using Flight.Base;
using System;
using System.Linq;
using Privotec.Core;
using Privotec.Util;

namespace Jalsavan.Sdk.DiyArbitrage
{
    public class DiyArbitrageHelper
    {
        /// <summary>
        /// The code is always placed in the UUAM market, whatever market the code itself belongs
        /// to.
        /// </summary>
        public static Security GetSecurity(string codeStr) 
        {
            return new Security(Markets.UUAM, codeStr);
        }

        /// <summary>
        /// 套利交易是否可用
        /// 套利行情是否开通，原则跟行情开通一致
        /// </summary>
        /// <returns></returns>
        public static bool IsArbitrageTradeEnable()
        {
            // Trading also needs quotes: a disabled quote config turns trading off even when the
            // trade config says it is available.
            if (!IsArbitrageQuoteEnable())
            {
                return false;
            }

            //检查套利交易是否开通
            var operationConfig = OperationManager.Getinstance().GetOperationConfigSync(FutureOperationType.Quote_Quotes_UUAMTrade);
            // A missing config entry counts as enabled; only an entry whose IsAvailable is not 1
            // disables trading.
            return operationConfig == null || operationConfig.IsAvailable == 1;
        }


        public static bool IsArbitrageQuoteEnable()
        {
            var operationConfig = OperationManager.Getinstance().GetOperationConfigSync(FutureOperationType.Quote_Quotes_UUAM);
            // Same rule as for trading: a null config means enabled, otherwise IsAvailable must
            // equal 1.
            return operationConfig == null || operationConfig.IsAvailable == 1;
        }

        /// <summary>
        /// Returns true when either list is null (even if both are), when the counts differ, or
        /// when any position holds an unequal item. The same items in another order count as
        /// changed, e.g. [A,B] against [B,A] gives true.
        /// </summary>
        public static bool GetIsListChanged<T>(List<T> oldSecurities, List<T> newSecurities) where T : IEquatable<T>
        {
            if (oldSecurities == null || newSecurities == null)
            {
                return true;
            }
            if (oldSecurities.Count != newSecurities.Count)
            {
                return true;
            }
            for (int i = 0; i < oldSecurities.Count; i++)
            {
                if(!oldSecurities[i].Equals(newSecurities[i]))
                {
                    return true;
                }
            }

            return false;
        }

        public static string GetConfigDir()
        {
            // Builds base directory/users/account/DiyArbitrage from the current token's account,
            // so NewProtocol.CurrentToken and its Info must be set. The folder is created on
            // demand so callers can write to it straight away.
            string path = Path.Combine(ApplicationHelper.BaseDirectory, "users", NewProtocol.CurrentToken.Info.Account, "DiyArbitrage");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path; 
        }

        /// <summary>
        /// The value is cast to the type the setting holds: bool for flags, OrderType, int for
        /// counts, seconds and tick offsets, UnInitiativeLegRiskAttachType, or
        /// List&lt;ContractTickOffset&gt;. A value of another type throws InvalidCastException, a
        /// null value for a value type throws, and setting types not listed here are ignored.
        /// </summary>
        public static void UpdateConfig(DiyArbitrageSettingType settingType, object value)
        {
            switch (settingType)
            {
                case DiyArbitrageSettingType.OrderConfirm:
                    AppService.ConfigAccessor.SetProperty<DiyArbitrageSettingConfig, bool>(s => s.OrderConfirm, (bool)value);
                    break;
                case DiyArbitrageSettingType.DoubleClickConfirm:
                    AppService.ConfigAccessor.SetProperty<DiyArbitrageSettingConfig, bool>(s => s.DoubleClickConfirm, (bool)value);
                    break;
                case DiyArbitrageSettingType.LinkCode:
                    AppService.ConfigAccessor.SetProperty<DiyArbitrageSettingConfig, bool>(s => s.LinkCode, (bool)value);
                    break;
                case DiyArbitrageSettingType.OrderWidgetShowIndependently:
                    AppService.ConfigAccessor.SetProperty<DiyArbitrageSettingConfig, bool>(s => s.OrderWidgetShowIndependently, (bool)value);
                    break;
                case DiyArbitrageSettingType.AutoOpenClose:
                    AppService.ConfigAccessor.SetProperty<DiyArbitrageSettingConfig, bool>(s => s.AutoOpenClose, (bool)value);
                    break;
                case DiyArbitrageSettingType.DefaultTriggerOrderType:
                    AppService.ConfigAccessor.SetProperty<DiyArbitrageSettingConfig, OrderType>(s => s.DefaultTriggerOrderType, (OrderType)value);
                    break;
                case DiyArbitrageSettingType.CleanOrderType:
                    AppService.ConfigAccessor.SetProperty<DiyArbitrageSettingConfig, OrderType>(s => s.CleanOrderType, (OrderType)value);
                    break;
                case DiyArbitrageSettingType.MaxFollowCount:
                    AppService.ConfigAccessor.SetProperty<DiyArbitrageSettingConfig, int>(s => s.MaxFollowCount, (int)value);
                    break;
                case DiyArbitrageSettingType.KeepFollowSeconds:
                    AppService.ConfigAccessor.SetProperty<DiyArbitrageSettingConfig, int>(s => s.KeepFollowSeconds, (int)value);
                    break;
                case DiyArbitrageSettingType.FollowTickAmount:
                    AppService.ConfigAccessor.SetProperty<DiyArbitrageSettingConfig, int>(s => s.FollowTickAmount, (int)value);
                    break;
                case DiyArbitrageSettingType.InitiativeRiskOpen:
                    // The property path reaches into the nested InitiativeRiskAttach object rather
                    // than a top-level field.
                    AppService.ConfigAccessor.SetProperty<DiyArbitrageSettingConfig, bool>(s => s.InitiativeRiskAttach.IsOpen, (bool)value);
                    break;
                case DiyArbitrageSettingType.InitiativeWaitSeconds:
                    AppService.ConfigAccessor.SetProperty<DiyArbitrageSettingConfig, int>(s => s.InitiativeRiskAttach.WaitForCancelSeconds, (int)value);
                    break;
                case DiyArbitrageSettingType.UnInitiativeRiskAttachType:
                    // These cases write into the nested UnInitiativeRiskAttach object, which holds
                    // the risk type, wait seconds and tick offset used for cleaning.
                    AppService.ConfigAccessor.SetProperty<DiyArbitrageSettingConfig, UnInitiativeLegRiskAttachType>(s => s.UnInitiativeRiskAttach.RiskAttachType, (UnInitiativeLegRiskAttachType)value);
                    break;
                case DiyArbitrageSettingType.WaitSecondsForClean:
                    AppService.ConfigAccessor.SetProperty<DiyArbitrageSettingConfig, int>(s => s.UnInitiativeRiskAttach.OrderNotFilledSeconds, (int)value);
                    break;
                case DiyArbitrageSettingType.TickOffsetForClean:
                    AppService.ConfigAccessor.SetProperty<DiyArbitrageSettingConfig, int>(s => s.UnInitiativeRiskAttach.TickOffset, (int)value);
                    break;
                case DiyArbitrageSettingType.TickOffsetList:
                    // A list is a reference type, so a null value passes this cast unchanged.
                    AppService.ConfigAccessor.SetProperty<DiyArbitrageSettingConfig, List<ContractTickOffset>>(s => s.TickOffsetList, (List<ContractTickOffset>)value);
                    break;
            }
        }
    }
}
