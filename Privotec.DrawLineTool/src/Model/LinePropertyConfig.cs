using System;
using System.Collections.Generic;
using System.Windows;

namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// 划线配置model
    /// </summary>
    public class LinePropertyConfig
    {
        /// <summary>
        /// 序号
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// 开始点(非屏幕坐标)
        /// </summary>
        public Point FirstPoint { get; set; }
        /// <summary>
        /// 终止点(非屏幕坐标)
        /// </summary>
        public Point SecondPoint { get; set; }
        /// <summary>
        /// 缩放系数
        /// </summary>
        double _scale;
        /// <summary>
        /// Scale is stored as given; a zero or negative value is not rejected here.
        /// </summary>
        public double Scale
        {
            get
            {
                return _scale;
            }
            set
            {
                _scale = value;
            }
        }
        /// <summary>
        /// 线条颜色
        /// </summary>
        public string Brushkey { get; set; }
        /// <summary>
        /// 透明度
        /// </summary>
        public double Opacity { get; set; }
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked { get; set; }
        /// <summary>
        /// 位置
        /// </summary>
        public double Price { get; set; }
        /// <summary>
        /// 文本内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 添加自定义选区数据
        /// </summary>
        public Dictionary<string, string> ExtraProperty { get; set; } = new Dictionary<string, string>();
    }
}
