/*
 * Implements the tools that need only a single click. The click after choosing the tool places a
 * new visual at the pressed point. Each press moves the state from ButtonClickNotStart to
 * OverAndSelected, or from there to None. In continuous mode it loops back to ButtonClickNotStart,
 * so each further click places another visual.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Privotec.DrawLineTool.DrawLineResources;
using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Model
{
    public class ToolOnePoint : Tool
    {
        /// <summary>
        /// The tool type is passed in, so one class serves several single-point tools; a cursor
        /// load failure is logged and reported without stopping construction.
        /// </summary>
        public ToolOnePoint(ToolType tool)
            : base()
        {
            CurToolType = tool;
            try
            {
                // 资源文件中有自定义DrawLineResource类，用来获取绘图相关资源文件的byte数组
                MemoryStream ms = new MemoryStream(DrawLineResource.Line);
                ToolCursor = new Cursor(ms);
                ms.Close();
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError(string.Format("Load DrawLine Cursor error! Tooltype = {0}, error={1}", CurToolType, e.ToString()));
                DrawLineToolInit.Instance.UploadException("画线", "鼠标样式", e);
            }
        }

       
        /// <summary>
        /// Advances the state by one step per press; any other state is left unchanged.
        /// </summary>
        public override void MouseDownStateChanged()
        {
            if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
            {
                CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
            }
            else if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected)
            {
                CurChartFunction.CurrentState = DrawLineState.None;
            }
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            Point startPoint = StartMouseDown(e);

            MouseDownStateChanged();

            // True only when the press arrived in ButtonClickNotStart; a press in OverAndSelected
            // ends in None and adds nothing.
            if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected)
            {
                AddNewVisual(startPoint);
                // 如果现在不是处于“连续画线状态”
                if (!DrawlineManager.GetInstance().IsContinueState)
                {
                    // Outside continuous mode one placement finishes the tool: its button is
                    // unchecked and the Pointer tool takes over.
                    DrawlineManager.GetInstance().UnCheckZiZhuButton(string.Empty);
                    DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                }
                else
                {
                    CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                }
            }
        }        
    }
}
