using System;
using System.Windows;
using System.Windows.Media;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// 字体变化事件参数
    /// </summary>
    public class ThemeFontEventArgs : EventArgs
    {
        /// <summary>
        /// 字体大小
        /// </summary>
        public double FontSize { get; set; }

        /// <summary>
        /// 字体对象
        /// </summary>
        public FontFamily FontFamily { get; set; }

        /// <summary>
        /// 字号
        /// </summary>
        public FontWeight FontWeight { get; set; }
    }
}
