/*
 * Implements the free-hand drawing tool. A press captures the mouse and starts the stroke through
 * the base Tool. The release ends the stroke, converts the selected graphic's key points and
 * returns the chart to the not-started state. After a finished stroke it can show a shared popup
 * that reminds the user ESC leaves the mode. The two static flags gate that popup, and closing it
 * once turns it off and stores the choice in the profile.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Privotec.DrawLineTool.DrawLineResources;
using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.UIControl;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Model
{
    class ToolGraffitiLine : Tool
    {
        /// <summary>
        /// 是否需要有自由画线结束提示
        /// </summary>
        public static bool PopupConfigVisible = true;
        /// <summary>
        /// 设置自由画线结束提示是否可见
        /// </summary>
        public static bool PopupCurrentVisible = true;
        /// <summary>
        /// 自由画线结束的提示popup
        /// </summary>
        public static readonly RectangleTipPopup CancelTipPopup = new RectangleTipPopup("按下【ESC】，取消自由画线状态") { HorizontalOffset = 300, VerticalOffset = 50 };

        public ToolGraffitiLine()
        {
            CurToolType = ToolType.Graffiti;
            // The profile value is compared with the exact string "false"; any other value keeps
            // the tip enabled and subscribes to its Closed event.
            if (DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.GraffitiEndTipVisible) == "false")
            {
                PopupConfigVisible = false;
            }
            else
            {
                CancelTipPopup.Closed += CancelTipPopup_Closed;
            }

            // If the cursor resource cannot be loaded, the error is logged and reported and
            // ToolCursor keeps its previous value; construction still completes.
            try
            {
                var ms = new MemoryStream(DrawLineResource.Line);
                ToolCursor = new Cursor(ms);
            }
            catch (Exception ex)
            {
                //加载鼠标错误记录到日志中
                LogHelper.Quote.LogError(string.Format("Load DrawLine Cursor error! Tooltype = {0}, error={1}", CurToolType, ex.ToString()));
                DrawLineToolInit.Instance.UploadException("画线", "鼠标样式", ex);
            }  
        }

        void CancelTipPopup_Closed(object sender, EventArgs e)
        {
            if (PopupConfigVisible && PopupCurrentVisible)
            {
                // Clearing both flags, saving "false" and unsubscribing means OnMouseUp no longer
                // opens the tip once it has been closed one time.
                PopupConfigVisible = false;
                PopupCurrentVisible = false;
                DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.GraffitiEndTipVisible, "false");
                CancelTipPopup.Closed -= CancelTipPopup_Closed;
            }
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Capturing the mouse makes the matching mouse-up reach this element even if the
            // pointer leaves it mid-stroke.
            base.OnMouseDown(e);

            (e.Source as UIElement).CaptureMouse();
        }

        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            (e.Source as UIElement).ReleaseMouseCapture();

            // 如果处于画图状态
            if (CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                // 状态变为“鼠标处于该图形上，但该图形处于未选中状态”
                CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                // Relies on the stroke just drawn being the selected graphic; Find returns null
                // when nothing is selected.
                var selectedGraphic = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                //由于刚画完自由画线已经是在一化的坐标系下了所以不需要再*100  不先为-1了 按照方正线的逻辑，这个键应该加上
                selectedGraphic.KeyPointToXmlPoint(-1);
                selectedGraphic.ReloadKeyPointsList();
                // 如果自由画线控件上的图标属于选中状态，则取消之
                DrawlineAllToolPopup popup = DrawlineAllToolPopup.GetInstance();
                if (popup.PupopCurrentVisible)
                {
                    popup.HideGraffitiPopup();
                }
                if (PopupConfigVisible)
                {
                    PopupCurrentVisible = true;
                    CancelTipPopup.PlacementTarget = CurChartFunction.CurrentCanvas;
                    CancelTipPopup.IsOpen = true;
                }
            }
            // 该图形处于选中状态
            else if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected)
            {
                // A release while the shape is selected clears the drawing state completely.
                CurChartFunction.CurrentState = DrawLineState.None;
            }
        }
    }
}
