using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    ///     绘制弹出箭头式的文字图像
    /// </summary>
    internal class GraphicsArrowMarkUp : GraphicsTextBase
    {
        /// <summary>
        ///     This default constructor for this class should never be used
        /// </summary>
        public GraphicsArrowMarkUp() : this(string.Empty, new Point())
        {
        }

        //标示的ID代表的一种画线类型
        /// <summary>
        ///     This is unique for each graphic
        /// </summary>
        public override int ID { get; } = (int)ToolType.ArrowMarkUp;

        public override string Name { get; } = "上涨箭头";

        /// <summary>
        /// A single anchor point, so there is only one drag handle.
        /// </summary>
        public override int HandleCount => 1;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="text"></param>
        /// <param name="point"></param>
        public GraphicsArrowMarkUp(string text, Point point) : base(point)
        {
            TextContent = text;
            TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextFontBrushKey;
            TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextFontFamilyName;
            TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextBold;
            TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextFontSize;
            TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextUnderline;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.BackgroundOpacity;
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.BackgroundBrushKey;
        }

        /// <summary>
        /// 这里画图来了
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            try
            {
                //这里开始画一个箭头上去了
                DrawingArrowMark(drawingContext, true);
            }
            catch (Exception ex)
            {
                Util.LogHelper.Quote.LogError("上涨箭头画线出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// Determines if the Graphic contains the mouse point.
        /// </summary>
        /// <param name="point"> The coord to check for inclusion in this shape.</param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // Hit testing covers only the arrow and text box built by the shared text base, using
            // the same rising flag as Draw.
            return TextIsContain(point, true);
        }
        /// <summary>
        /// The base moves the anchor point. The popup box location is shifted by the same delta so
        /// the text stays attached while dragging.
        /// </summary>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            base.DragWholeDrawline(deltaX, deltaY);
            _rectangleLocation.X += deltaX;
            _rectangleLocation.Y += deltaY;
        }
    }
}
