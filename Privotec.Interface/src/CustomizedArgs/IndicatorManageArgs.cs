/*
 * Chart event arguments handing an IIndicatorManage to a handler, together with the page name and
 * selected period, all set by the constructor.
 */
using Privotec.Core;
using Privotec.Interface;

namespace Privotec.Interface.CustomizedArgs
{
    public class IndicatorManageArgs : ChartEventArgs
    {
        /// <summary>
        /// A public field, so any holder of the arguments can reassign it.
        /// </summary>
        public IIndicatorManage indicatorManage;

        public IndicatorManageArgs(IIndicatorManage indicatorManage, string pageName, Period period)
        {
            this.indicatorManage = indicatorManage;
            this.PageName = pageName;
            this.CurrentPeriod = period;
        }

        /// <summary>
        /// 页面ID  （策略公式检索选股用）
        /// </summary>
        public string PageName { get; set; }

        /// <summary>
        /// 选中周期 （策略公式检索选股用）
        /// </summary>
        public Period CurrentPeriod { get; set; }
    }
}
