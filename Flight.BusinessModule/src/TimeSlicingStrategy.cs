/*
 * Sends fixed-size slices at the configured price whenever TimeInterval seconds have passed since
 * LastOrderTime, capping each slice at LeftVolume. SetFollowOrderConfig copies the follow-up
 * settings into the base strategy's fields.
 */
using Flight.Base;
using Privotec.Util;
using System;
using Jalsavan.Sdk;

namespace Flight.BusinessModule
{
    /// <summary>
    /// 时间切片智能交易
    /// </summary>
    public class TimeSlicingStrategy : BaseSmartStrategy, IFollowOrder
    {
        /// <summary>
        /// 时间切片智能交易配置
        /// </summary>
        public TimeSlicingConfig TimeSlicingConfig { get; set; }
        /// <summary>
        /// 构造函数初始化，主要赋值相关的交易配置
        /// </summary>
        /// <param name="baseSmartTradeConfig"></param>
        public TimeSlicingStrategy(BaseSmartTradeConfig baseSmartTradeConfig) : base(baseSmartTradeConfig)
        {
            // Requires a TimeSlicingConfig; any other type leaves this property null, and later
            // members throw on it.
            TimeSlicingConfig = baseSmartTradeConfig as TimeSlicingConfig;
            SmartTradeType = Flight.BusinessModule.SmartTradeType.TimeSlicing;
        }

        public void SetFollowOrderConfig()
        {
            IsFollowUp = TimeSlicingConfig.IsFollowUp;
            // Points, times and SettedPeriod are copied only when follow-up is on; otherwise they
            // keep whatever values they held.
            if (IsFollowUp)
            {
                FollowUpPoints = TimeSlicingConfig.FollowUpPoints;
                FollowUpTimes = TimeSlicingConfig.FollowUpTimes;
                // The trigger period comes from trade settings looked up by the symbol's product
                // class.
                SettedPeriod = ConfigAccessor.GetTradeSettingProperty((s) => s.FollowPriceTriggeringConditions, new Code_F(TimeSlicingConfig.Symbol).ProductClass);
            }
        }
        /// <summary>
        /// 获取委托手数极其价格
        /// </summary>
        /// <param name="volume">委托手数</param>
        /// <param name="price">委托价格</param>
        /// <returns>返回True 或者 False </returns>
        public override bool GetOrderHandsAndPrice(out int volume, out double price)
        {
            // Example: Hands 5 with 3 left sends 3; otherwise every slice is exactly Hands.
            volume = LeftVolume > TimeSlicingConfig.Hands ? TimeSlicingConfig.Hands : LeftVolume;
            price = TimeSlicingConfig.Price;
            return true;
        }


        /// <summary>
        /// 获取策略执行条件 点检查看swich 只做配置策略过滤检查.
        /// </summary>
        public override bool IsCanExecute
        {
            get
            {
                // Unlike the iceberg strategies, this check takes no lock and ignores fills
                // entirely.
                return (DateTime.Now - LastOrderTime).TotalSeconds > TimeSlicingConfig.TimeInterval;
            }
        }

        /// <summary>
        /// 获取执行拆分时候的策略配置的字符串 
        /// </summary>
        /// <returns></returns>
        public override string GetStrategyConfigString()
        {
            // The last field is the follow-up marker with points and times when follow-up is on,
            // or the no-follow-up text when it is off.
            return $"{TimeSlicingConfig.TimeInterval.ToString()},{TimeSlicingConfig.Hands.ToString()},{TimeSlicingConfig.OrderCommand.GetEnumDescription()},{ (TimeSlicingConfig.IsFollowUp?$"追单,{TimeSlicingConfig.FollowUpPoints.ToString()},{TimeSlicingConfig.FollowUpTimes.ToString()}":"不追单")}";
        }
    }
}
