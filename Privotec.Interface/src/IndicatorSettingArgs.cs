/*
 * Plain EventArgs, not a chart event argument, carrying what an indicator-group settings step
 * needs: the pack key and name, a security, a candle period, a parameter maximum and the
 * IIndicatorManage receiver.
 */
using Drawing.Abstraction.Interface;
using Privotec.Api.Quotes;
using Privotec.Core;
using System;

namespace Privotec.Interface
{
    /// <summary>
    /// 指标组设置需要的参数
    /// </summary>
    public class IndicatorSettingArgs : EventArgs
    {
        /// <summary>
        /// Assigns every property; the int paramMax widens to the double ParamMax. The BadSecurity
        /// initializer on security runs first and is then replaced by whatever is passed, null
        /// included.
        /// </summary>
        public IndicatorSettingArgs(string packKey, string packName, Security security, Period candlePeriod, int paramMax, IIndicatorManage chartGroupInterface)
        {
            PackKey = packKey;
            PackName = packName;
            this.security = security;
            this.period = candlePeriod;
            this.ParamMax = paramMax;
            this.ChartGroupInterface = chartGroupInterface;
        }

        /// <summary>
        /// 自定义指标Key值（唯一标识指标的）
        /// </summary>
        public string PackKey { get; set; }

        /// <summary>
        /// 自定义指标名称
        /// </summary>
        public string PackName { get; set; }

        /// <summary>
        /// 周期
        /// </summary>
        public Period period { get; set; }

        /// <summary>
        /// 参数最大值
        /// </summary>
        public double ParamMax { get; set; }

        /// <summary>
        /// 指标介绍人
        /// </summary>
        public IIndicatorManage ChartGroupInterface { get; set; }

        /// <summary>
        /// 证券
        /// </summary>
        public Security security { get; set; } = Security.BadSecurity;
    }
}
