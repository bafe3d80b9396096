/*
 * Chart event argument pairing an IIndicatorManage receiver, held in a public field, with a page
 * name; the constructor supplies both.
 */
using Drawing.Abstraction.Interface;

namespace Privotec.Interface
{
    /// <summary>
    /// 指标管理的chart事件参数
    /// </summary>
    public class IndicatorManageArgs : ChartEventArgs
    {
        /// <summary>
        /// 指标管理的接受者
        /// </summary>
        public IIndicatorManage indicatorManage;

        public IndicatorManageArgs(IIndicatorManage indicatorManage, string pageName)
        {
            this.indicatorManage = indicatorManage;
            this.PageName = pageName;
        }

        public string PageName { get; set; }
    }
}
