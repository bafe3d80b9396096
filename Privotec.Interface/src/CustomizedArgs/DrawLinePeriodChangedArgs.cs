namespace Privotec.Interface.CustomizedArgs
{
    /// <summary>
    /// 绘线工具改变可绘制周期事件参数
    /// </summary>
    public class DrawLinePeriodChangedArgs : ChartEventArgs
    {
        /// <summary>
        /// 周期ID
        /// </summary>
        public int PeriodID { get; set; }

        /// <summary>
        /// 周期名称
        /// </summary>
        public string PeriodName { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name"></param>
        /// <param name="periodID"></param>
        public DrawLinePeriodChangedArgs(string name, int periodID)
        {
            // The name comes first in the parameter list, ahead of the ID, which is the reverse of
            // the property order.
            this.PeriodName = name;
            this.PeriodID = periodID;
        }
    }
}
