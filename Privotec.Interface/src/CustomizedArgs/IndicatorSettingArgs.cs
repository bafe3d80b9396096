/*
 * Plain EventArgs, not ChartEventArgs, bundling what an indicator settings request carries: pack
 * key, name and id, security, period, parameter limit, the managing interface, a reload flag and
 * the open chart group's name.
 */
using Privotec.Core;
using Privotec.Interface;
using System;

namespace Privotec.Interface.CustomizedArgs
{
    public class IndicatorSettingArgs : EventArgs
    {
        /// <summary>
        /// indicatorId comes last in the argument list but fills PackId, and the int paramMax is
        /// stored in a double property.
        /// </summary>
        public IndicatorSettingArgs(string packKey, string packName, Security security, Period candlePeriod, int paramMax, IIndicatorManage chartGroupInterface, bool isNeedReload, string openedChartgroupName, string indicatorId)
        {
            this.PackKey = packKey;
            this.PackName = packName;
            this.PackId = indicatorId;
            this.security = security;
            this.period = candlePeriod;
            this.ParamMax = paramMax;
            this.ChartGroupInterface = chartGroupInterface;
            this.IsNeedReload = isNeedReload;
            this.OpenedChartgoupName = openedChartgroupName;
        }

        public string PackKey { get; set; }

        public string PackName { get; set; }

        public string PackId { get; set; }

        /// <summary>
        /// This default is always overwritten by the constructor's security argument.
        /// </summary>
        public Security security { get; set; } = Security.BadSecurity;

        public Period period { get; set; }

        public double ParamMax { get; set; }

        public IIndicatorManage ChartGroupInterface { get; set; }

        /// <summary>
        /// 是否需要重新加载
        /// </summary>
        public bool IsNeedReload { get; set; }

        public string OpenedChartgoupName { get; set; }
    }
}
