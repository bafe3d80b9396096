namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// A plain value holder; no relation between high, low, amplitude and average is computed or
    /// enforced here.
    /// </summary>
    public class NewBoxLineDataModel
    {
        /// <summary>
        /// 最高价
        /// </summary>
        public double HighPrice { get; set; }
        /// <summary>
        /// 最低价
        /// </summary>
        public double LowPrice { get; set; }
        /// <summary>
        /// 振幅
        /// </summary>
        public double Amplitude { get; set; }
        /// <summary>
        /// 均价(1/3，2/3均价)
        /// </summary>
        public double AveragePrice { get; set; }
        /// <summary>
        /// 开盘价
        /// </summary>
        public double StartPrice { get; set; }
    }
}
