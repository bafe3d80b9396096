/*
 * Plain data for one key point on a chart. It holds an offset distance, the real time, the price
 * and its open price, the time used for display, free-form string properties and a fuquan state
 * string. The parameterless constructor uses -1 as a placeholder in the numeric fields. The
 * four-argument constructor starts the display time equal to the real time.
 */
using System;
using System.Collections.Generic;

namespace Privotec.DrawLineTool.Model
{
    public class KeyPointData
    {
        /// <summary>
        /// 偏移距离
        /// </summary>
        public int Distance { get; set; }
        /// <summary>
        /// 真实时间
        /// </summary>
        public DateTime RealTime { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public double Price { get; set; }
        /// <summary>
        /// 开盘价格,价格显示日期除权用,当前价格对应的开盘价
        /// </summary>
        public double OpenPrice { get; set; }
        /// <summary>
        /// 日均坐标点显示日期
        /// </summary>
        public DateTime CurrentDisplayTime { get; set; }
        /// <summary>
        /// 添加自定义选区数据
        /// </summary>
        public Dictionary<string, string> ExtraProperty { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// 复权状态
        /// </summary>
        public string FuquanState { get; set; } = string.Empty;

        /// <summary>
        /// Default value:-1
        /// </summary>
        public KeyPointData()
        {
            // Distance, Price and OpenPrice start at -1, while RealTime and CurrentDisplayTime
            // stay at default(DateTime), year 1.
            Distance = -1;
            Price = -1;
            OpenPrice = -1;
        }

        public KeyPointData(int distance,DateTime rtime, double pr, double op)
        {
            Distance = distance;
            RealTime = rtime;
            Price = pr;
            OpenPrice = op;
            // Display time starts equal to the real time. Callers that need a different display
            // date overwrite it afterwards.
            CurrentDisplayTime = rtime;
        }
    }
}
