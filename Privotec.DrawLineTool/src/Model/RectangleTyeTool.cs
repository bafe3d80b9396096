/*
 * Handles box-shaped drawing tools such as rectangles, box lines and ellipses. On construction it
 * loads a custom cursor from embedded resource bytes. It then overrides only mouse move and keeps
 * the base Tool's click and state handling. While the left button is held, or while a shape is
 * being drawn, the selected shape's handle 5 follows the pointer and the chart is redrawn. With no
 * button held, the state back at ButtonClickNotStart and cixi mode on, a snap line is drawn at the
 * pointer instead.
 */
using Drawing.Abstraction.Interface;
using Privotec.DrawLineTool.DrawLineResources;
using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.Util;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// 矩形类型的图形
    /// 包括 : 矩形箱子，轨道箱子，普通箱子，军旗箱子，椭圆
    /// </summary>
    public class RectangleTyeTool : Tool
    {
        /// <summary>
        /// RectangleTyeTool的构造函数
        /// </summary>
        /// <param name="tool"></param>
        public RectangleTyeTool(ToolType tool)
        {
            // HandleCount stays at the base default of 2, so a box is finished by its second
            // click.
            this.CurToolType = tool;
            // If the cursor cannot be built from the resource bytes, the error is logged and
            // reported, and ToolCursor keeps the Arrow default from the base class.
            try
            {
                // Tool types not listed keep the Arrow cursor.
                if (CurToolType == ToolType.Rectangle || CurToolType == ToolType.NewBoxLine)
                {
                    var memoryStream = new MemoryStream(DrawLineResource.Rectangle);
                    ToolCursor = new Cursor(memoryStream);
                }
                else if (CurToolType == ToolType.Ellipse)
                {
                    var memoryStream = new MemoryStream(DrawLineResource.Ellipse);
                    ToolCursor = new Cursor(memoryStream);
                }
            }
            catch (Exception errorMsgError)
            {
                LogHelper.Quote.LogError($"Load DrawLine Cursor error! Tooltype = {tool}, error={errorMsgError.ToString()}");
                DrawLineToolInit.Instance.UploadException("画线", "鼠标样式", errorMsgError);
            }
        }

        //该类只需要重写部分鼠标移动操作
        public override void OnMouseMove(ChartEventArgs e)
        {
            var mouseEventArgs = e.RealEventArgs as MouseEventArgs;
            // The cast assumes a mouse event. Any other event would throw here.
            Point point = mouseEventArgs.GetPosition(CurChartFunction.CurrentCanvas);
            // A held left button means a drag. This branch reshapes the selected shape in any
            // drawing state, unlike the base OnMouseMove, which checks the state first.
            if (mouseEventArgs.LeftButton == MouseButtonState.Pressed)
            {
                var selectGraphcis = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (null == selectGraphcis)
                {
                    // No selected shape means nothing to reshape, so the event is left unmarked.
                    return;
                }
                else
                {
                    selectGraphcis.MoveHandleTo(point, 5);
                    CurChartFunction.RefreshDrawing();
                    // Only the drag branch marks the event as done. The drawing branch below
                    // leaves it unmarked.
                    e.IsDone = true;
                }
            }
            else
            {
                // With no button pressed, only the shape being drawn follows the mouse, through
                // the same handle 5.
                if (CurChartFunction.CurrentState == DrawLineState.Drawing)
                {
                    var selectGraphcis = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                    if (null == selectGraphcis)
                    {
                        return;
                    }
                    else
                    {
                        selectGraphcis.MoveHandleTo(point, 5);
                        CurChartFunction.RefreshDrawing();
                    }
                }
                //一次画图结束时，根据条件判断画出刺猬紫线
                if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart && DrawlineManager.GetInstance().IsCixiState)
                {
                    // The raw pointer position is passed without FixPoint clamping, as in the base
                    // OnMouseMove.
                    CurChartFunction.DrawCiXiLine(point, false);
                }
            }

        }
    }
}
