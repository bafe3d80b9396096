/*
 * Draws a downward arrow mark that carries optional text, with its font, background and line
 * settings copied from the arrow-mark-down defaults when it is built. Drawing and hit testing are
 * handed to base-class helpers, and both pass the same false flag. A whole-drawing drag moves the
 * base anchor and also shifts the cached text rectangle, so the two stay aligned.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Util;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// A down arrow mark drawing.
    /// </summary>
    internal class GraphicsArrowMarkDown : GraphicsTextBase
    {
        /// <summary>
        /// A single handle: the mark is positioned by one point only.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Default construction gives empty text at the origin.
        /// </summary>
        public GraphicsArrowMarkDown()
            : this(string.Empty, new Point())
        {
        }
        public override int ID
        {
            get;
        } = (int)ToolType.ArrowMarkDown;

        public override string Name
        {
            get;
        } = "下跌箭头";

        /// <summary>
        /// Defaults are copied once here, so later changes to the default properties do not reach
        /// marks that already exist.
        /// </summary>
        public GraphicsArrowMarkDown(string text, Point point)
            : base(point)
        {
            TextContent = text;
            TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextFontBrushKey;
            TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextFontFamilyName;
            TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextBold;
            TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextFontSize;
            TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextUnderline;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.BackgroundOpacity;
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.BackgroundBrushKey;
        }

        /// <summary>
        /// 绘图方法
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            // Any exception is logged and swallowed, so a failing mark is skipped rather than
            // breaking the caller's render pass.
            try
            {
                DrawingArrowMark(drawingContext, false);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("下跌箭头画线出错："+ex.ToString());
            }
        }
        /// <summary>
        /// 检测是否包含点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // Uses the same false flag as Draw, so the hit area and the drawn mark are computed
            // the same way.
            return TextIsContain(point, false);
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            base.DragWholeDrawline(deltaX, deltaY);
            // The base drag does not cover _rectangleLocation, so it is moved here by the same
            // delta to keep the text box on the mark.
            _rectangleLocation.X += deltaX;
            _rectangleLocation.Y += deltaY;
        }
    }
}
