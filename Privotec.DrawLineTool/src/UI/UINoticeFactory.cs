using System;

namespace Privotec.DrawLineTool.UI
{
    public delegate void FontSizeChangedEventHandler(Double fontsize);

    /// <summary>
    /// 尺寸的样式：分为：微小，迷你，中等，控件，对话框提示，改进的，大，大号Log，临时1， 临时2，临时3，临时4，自适应
    /// </summary>
    public enum IconSizePattern
    {
        Tiny = 0, //微小 16
        Mini = 1, //迷你 24
        Middle = 2, //中等 32
        Control = 3, //控件 48
        DialogPrompt = 4, //对话框提示 64
        Bigger = 5, //改进 96
        Big = 6, //大 120
        LargeLogo = 7, //大Log 160
        /// <summary>
        /// Temp1 to Temp4 reuse the sizes 32, 48, 64 and 120 already taken by other members, so a
        /// pixel size does not identify a member.
        /// </summary>
        Temp1 = 8, //临时1 32
        Temp2 = 9, //临时2 48
        Temp3 = 10, //临时3 64
        Temp4 = 11, //临时4 120
        Adaptive = 12 //自适应
    }

    /// <summary>
    /// 序列化的时间单位
    /// </summary>
    public enum TimeSpanType
    {
        /// <summary>
        /// None is 0, the value an unset field holds.
        /// </summary>
        None = 0,
        Hour,
        Minute,
        Second
    }
}
