/*
 * Creates a general drawing tool with a given type and click count, and loads its mouse cursor
 * from embedded cursor bytes: the ellipse cursor for TrueCircle and the line cursor for every
 * other type.
 */
using System;
using System.IO;
using System.Windows.Input;
using Privotec.DrawLineTool.DrawLineResources;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// 通用工具
    /// 包括 : 射线，直线，趋势线?，周期趋势线，延长趋势线，直线箭头，正圆线 
    /// </summary>
    public class NormalTool : Tool
    {
        public NormalTool(ToolType tool, int handleCount)
        {
            this.CurToolType = tool;
            this.HandleCount = handleCount;

            // If loading fails, the error is logged and reported, and ToolCursor keeps the Arrow
            // default that Tool assigns.
            try
            {
                if (CurToolType == ToolType.TrueCircle)
                {
                    var memoryStream = new MemoryStream(DrawLineResource.Ellipse);
                    ToolCursor = new Cursor(memoryStream);
                    memoryStream.Close();
                }
                else
                {
                    var memoryStream = new MemoryStream(DrawLineResource.Line);
                    ToolCursor = new Cursor(memoryStream);
                    memoryStream.Close();
                }
            }
            catch (Exception errorMsgError)
            {
                LogHelper.Quote.LogError($"Load DrawLine Cursor error! Tooltype = {tool}, error={errorMsgError.ToString()}");
                DrawLineToolInit.Instance.UploadException("画线", "鼠标样式", errorMsgError);
            }
        }

    }
}
