namespace Privotec.DrawLineTool.Util
{
    /// <summary>
    /// GraphicsText compares the state as an int and lets the width handle act only in None. States
    /// 3 and 4 apply only to tools that need a third or fourth point.
    /// </summary>
    public enum DrawLineState
    {
        /// <summary>
        /// 没有操作
        /// </summary>
        None = 0,

        /// <summary>
        /// 已经点击了按钮，但是在图区还没有画点
        /// </summary>
        ButtonClickNotStart = 1,

        /// <summary>
        /// 开始画，在图区开始画点
        /// </summary>
        Drawing = 2,

        /// <summary>
        /// 缺少第三个点, 只有第一个点和第二个点
        /// </summary>
        DrawingThirdPoint = 3,

        /// <summary>
        /// 缺少第四个点，有第一、二、三个点
        /// </summary>
        DrawingFourthPoint = 4,

        /// <summary>
        /// 画线结束，处于选中状态可以修改
        /// </summary>
        OverAndSelected = 5
    }
}
