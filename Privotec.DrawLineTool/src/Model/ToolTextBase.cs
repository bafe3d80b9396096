/*
 * Drives text-style drawing tools on a chart. Each press advances the chart's drawing state, the
 * first press places the shape, and one reused TextBox is laid over the graphic's text rectangle
 * for typing. OnMouseUp, or a double-click in the None state, opens the box through InitTextBox,
 * which hooks a window-level PreviewMouseDown handler. A press outside the visible box then saves
 * the text, or removes the graphic when it is empty and not an arrow marker, and resets the state
 * and the tool.
 */
using System;
using System.IO;
using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.Util;
using Privotec.DrawLineTool.UIControl;
using Drawing.Abstraction.Interface;
using System.Collections.Generic;
using Privotec.DrawLineTool.DrawLineResources;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// HandleCount selects the flow: with 1, the box opens after the press that places the shape;
    /// with 2, it opens after a second press that reaches DrawingThirdPoint.
    /// </summary>
    public class ToolTextBase : Tool
    {
        /// <summary>
        /// Graphic being edited, or the one edited last. It is set when a press places a shape and
        /// by InitTextBox, and read by the commit handler. It is null when the placed visual is not
        /// a GraphicsTextBase.
        /// </summary>
        protected GraphicsTextBase EditedGraphicsText;
        /// <summary>
        /// One box per tool instance, reused for every edit; IsVisible on the box is the test for
        /// whether an edit is already open.
        /// </summary>
        private readonly GraphicsTextInputTB _inpuTextBox = new GraphicsTextInputTB();

        #region Constructors
        public ToolTextBase(ToolType tool, int handleCount)
        {
            CurToolType = tool;
            HandleCount = handleCount;
            // Builds the cursor from resource bytes. On failure the error is logged and reported
            // but not rethrown, and ToolCursor is left unset by this constructor.
            try
            {
                MemoryStream cursorStream = new MemoryStream(DrawLineResource.Text);
                ToolCursor = new System.Windows.Input.Cursor(cursorStream);
                cursorStream.Close();
            }
            catch (Exception exp)
            {
                LogHelper.Quote.LogError(string.Format("Load DrawLine Cursor error! Tooltype = {0}, error={1}", CurToolType, exp.ToString()));
                DrawLineToolInit.Instance.UploadException("画线", "鼠标样式", exp, "");
            }
        }
        #endregion

        #region Mouse manipulate

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            // MouseDownStateChanged runs first, so the checks below see the state this press
            // produced. Drawing means the press just began a shape from ButtonClickNotStart, or
            // HandleCount is neither 1 nor 2.
            var point = StartMouseDown(e);
            MouseDownStateChanged();

            if (CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                var gp = AddNewVisual(point);
                EditedGraphicsText = gp as GraphicsTextBase;
            }
            else if (HandleCount == 2)
            {
                // For a two-handle tool, DrawingThirdPoint means this was the second press. The
                // first selected graphic gets key point 1 stored, using the cross-period call when
                // IsCrossPeriodLine is set.
                if (CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    var selectedGraphics = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                    if (selectedGraphics != null)
                    {
                        if (selectedGraphics.IsCrossPeriodLine)
                        {
                            selectedGraphics.KeyPointToXmlPointCrossPeriod(1);
                        }
                        else
                        {
                            selectedGraphics.KeyPointToXmlPoint(1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves CurrentState one step per press. Outside continue mode, a two-handle tool goes
        /// from ButtonClickNotStart to Drawing, DrawingThirdPoint, OverAndSelected and then None,
        /// and a one-handle tool skips DrawingThirdPoint. States without a case are left unchanged.
        /// </summary>
        public override void MouseDownStateChanged()
        {
            if (!DrawlineManager.GetInstance().IsContinueState)
            {
                switch (CurChartFunction.CurrentState)
                {
                    case DrawLineState.ButtonClickNotStart:
                        CurChartFunction.CurrentState = DrawLineState.Drawing;
                        return;
                    case DrawLineState.Drawing:
                        if (HandleCount == 1)
                        {
                            CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
                            // The null-conditional skips hiding the toolbar when no instance
                            // exists.
                            DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                        }
                        else if (HandleCount == 2)
                        {
                            CurChartFunction.CurrentState = DrawLineState.DrawingThirdPoint;
                        }
                        return;
                    case DrawLineState.DrawingThirdPoint:
                        CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
                        DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                        return;
                    case DrawLineState.OverAndSelected:
                        CurChartFunction.CurrentState = DrawLineState.None;
                        return;
                    default:
                        break;
                }
            }
            else
            {
                // In continue mode, every graphic is deselected before a new shape starts and the
                // toolbar is left alone. OverAndSelected has no case here, so the state stays
                // there until something else resets it.
                switch (CurChartFunction.CurrentState)
                {
                    case DrawLineState.ButtonClickNotStart:
                        CurChartFunction.GraphicsList.ForEach(item => item.IsSelected = false);
                        CurChartFunction.CurrentState = DrawLineState.Drawing;
                        return;
                    case DrawLineState.Drawing:
                        if (HandleCount == 1)
                        {
                            CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
                        }
                        else if (HandleCount == 2)
                        {
                            CurChartFunction.CurrentState = DrawLineState.DrawingThirdPoint;
                        }
                        return;
                    case DrawLineState.DrawingThirdPoint:
                        CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
                        return;
                    default:
                        break;
                }
            }
        }

        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Opens the box on release, either after the placing press of a one-handle tool or
            // after the second press of a two-handle tool.
            if ((EditedGraphicsText != null && CurChartFunction.CurrentState == DrawLineState.Drawing && (HandleCount == 1)) ||
                (CurChartFunction.CurrentState == DrawLineState.DrawingThirdPoint && HandleCount == 2))
            {
                InitTextBox(EditedGraphicsText);
            }
        }

        public override void OnMouseDoubleClick(ChartEventArgs e)
        {
            var mouseEventArgs = e.RealEventArgs as System.Windows.Input.MouseButtonEventArgs;
            Point mPoint = mouseEventArgs.GetPosition(CurChartFunction.CurrentCanvas);

            // Walks the list from the end and stops at the first graphic whose MakeHitTest returns
            // 0.
            for (var i = CurChartFunction.GraphicsList.Count - 1; i >= 0; i--)
            {
                var ag = CurChartFunction.GraphicsList[i];
                if (ag.MakeHitTest(mPoint) == 0)
                {
                    // Editing opens only in the None state, but any hit sets e.IsDone, so the
                    // double-click is consumed either way.
                    if (CurChartFunction.CurrentState == DrawLineState.None)
                    {
                        if (ag is GraphicsTextBase textGraphics)
                        {
                            InitTextBox(textGraphics);
                        }
                        DrawlineCbasControl.SendActionInPage("画线", ag.Name, "文本修改");
                    }

                    e.IsDone = true;

                    break;
                }
            }
        }

        private void ToolTextBase_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Runs on every press in the window. It acts only while the box is shown and the press
            // lands outside it, and that press commits the edit.
            if (_inpuTextBox.IsVisible && !_inpuTextBox.IsMouseOver)
            {
                CurChartFunction.NotifyCrossLine();

                // Arrow markers are kept even with empty text, while other graphics with an empty
                // box are removed. Only graphics whose CloudID is not -1 are flagged Modified or
                // sent for cloud deletion.
                if ((!string.IsNullOrEmpty(_inpuTextBox.Text) || EditedGraphicsText is GraphicsArrowMarkUp || EditedGraphicsText is GraphicsArrowMarkDown || EditedGraphicsText is GraphicsArrowMarker)
                    && _inpuTextBox.IsVisible)
                {
                    EditedGraphicsText.TextContent = _inpuTextBox.Text;
                    if (EditedGraphicsText.CloudID != -1)
                    {
                        EditedGraphicsText.Modified = true;
                    }
                    DrawlineCloudStorageManager.GetInstance().SaveDataToXml(CurChartFunction, true, true, true);
                }
                else
                {
                    CurChartFunction.GraphicsList.Remove(EditedGraphicsText);
                    if (EditedGraphicsText.CloudID != -1)
                    {
                        var affectedGraphicsList = new List<GraphicsBase>() { EditedGraphicsText };
                        var graphicsDictionary = new Dictionary<DrawLineChartFunction, List<GraphicsBase>>
                        {
                            { CurChartFunction, affectedGraphicsList }
                        };
                        DrawlineCloudStorageManager.GetInstance().DeleteChartDrawlines(graphicsDictionary, string.Empty,
                            string.Empty, true, false, false);
                    }
                }
                CurChartFunction.CurrentCanvas.Children.Remove(_inpuTextBox);
                CurChartFunction.RefreshDrawing();
                // For text-style tools, continue mode rearms the tool at ButtonClickNotStart.
                // Otherwise the button is unchecked and the tool returns to Pointer. Marking the
                // event handled keeps ordinary handlers from also treating this press as a chart
                // click.
                if (DrawlineManager.GetInstance().ToolType == ToolType.Text 
                    || DrawlineManager.GetInstance().ToolType == ToolType.Callout
                    || DrawlineManager.GetInstance().ToolType == ToolType.ArrowMarkDown
                    || DrawlineManager.GetInstance().ToolType == ToolType.ArrowMarker
                    || DrawlineManager.GetInstance().ToolType == ToolType.ArrowMarkUp)
                {
                    if (DrawlineManager.GetInstance().IsContinueState)
                    {
                        CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                    }
                    else
                    {
                        DrawlineManager.GetInstance().UnCheckZiZhuButton("");
                        CurChartFunction.CurrentState = DrawLineState.None;
                        DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                    }
                    e.Handled = true;
                }
                EditedGraphicsText.IsEdittingText = false;
            }
        }

        private void InitTextBox(GraphicsTextBase graphicsText)
        {
            if (this._inpuTextBox.IsVisible)
            {
                return;
            }

            EditedGraphicsText = graphicsText;
            EditedGraphicsText.IsEdittingText = true;

            // The graphic is deselected, and its font and text are copied so the box matches what
            // is drawn.
            graphicsText.IsSelected = false;
            _inpuTextBox.FontSize = graphicsText.TextFontSize;
            _inpuTextBox.FontFamily = new FontFamily(graphicsText.TextFontFamilyName);
            _inpuTextBox.FontStretch = FontStretches.Normal;
            _inpuTextBox.FontStyle = FontStyles.Normal;
            _inpuTextBox.FontWeight = graphicsText.TextBold ? FontWeights.Bold : FontWeights.Normal;
            _inpuTextBox.Text = graphicsText.TextContent;
            _inpuTextBox.TextSize = graphicsText.TextFontSize;

            // The height is the text height plus 12, capped at the room below the text top down to
            // the plot bottom less 5, and at least 20. For example, height 30, top 100 and plot
            // bottom 400 give MinHeight 42, a limit of 295 and MaxHeight 307.
            var radius = graphicsText.TextTargetRectangle.Height + 12;

            // 最大高度限制

            var maxHeightLimit = this.CurChartFunction.PlotAreaData().GetPlotArea().Bottom - graphicsText.TextTargetRectangle.Top - 5;
            this._inpuTextBox.MaxHeight = maxHeightLimit + 12;

            if (radius > maxHeightLimit)
            {
                radius = maxHeightLimit;
            }

            if (radius < 20)
            {
                radius = 20;
            }

            _inpuTextBox.MinHeight = radius;
            double minWidth = this.CurChartFunction.PlotAreaData().GetPlotArea().Right - graphicsText.TextTargetRectangle.Left - 5;

            if (graphicsText.TextMaxLength > 0 && graphicsText.TextMaxLength > 0)
            {
                // A GraphicsText or GraphicsCallout with a positive TextMaxLength whose rectangle
                // ends inside the plot is pinned to its rectangle. A width of 120 gives minWidth
                // 120, then MinWidth and MaxWidth of 126.
                if (graphicsText is GraphicsText || graphicsText is GraphicsCallout)
                {
                    if (graphicsText.TextTargetRectangle.Right < this.CurChartFunction.PlotAreaData().GetPlotArea().Right)
                    {
                        minWidth = graphicsText.TextTargetRectangle.Width;
                    }
                    else
                    {
                        _inpuTextBox.MinWidth = minWidth + 6;
                    }
                }
            }

            // MinWidth is the rectangle width plus 6 when more room remains, and otherwise the
            // room plus 6. For example, left 100, width 120 and plot right 800 give minWidth 695,
            // MinWidth 126 and MaxWidth 701.
            if (minWidth > graphicsText.TextTargetRectangle.Width + 6)
            {
                _inpuTextBox.MinWidth = graphicsText.TextTargetRectangle.Width + 6;
            }
            else
            {
                _inpuTextBox.MinWidth = minWidth + 6;
            }

            _inpuTextBox.MaxWidth = minWidth + 6;

            // The handler is attached when the box is added, and taken off first, which avoids
            // subscribing twice.
            if (!CurChartFunction.CurrentCanvas.Children.Contains(_inpuTextBox))
            {
                // The box goes onto the master chart's element mask canvas, and the owning window
                // is looked up from the current canvas so the commit handler can be hooked.
                CurChartFunction.Containers.MasterChart.GetElementMask().AsCanvas().Children.Add(_inpuTextBox);
                var win = Window.GetWindow(CurChartFunction.CurrentCanvas);

                if (win != null)
                {
                    win.PreviewMouseDown -= ToolTextBase_PreviewMouseDown;
                    win.PreviewMouseDown += ToolTextBase_PreviewMouseDown;
                }
                else
                {
                    // Without an owning window, no PreviewMouseDown handler is attached here.
                    MessageBox.Show("Can't find onwer window!");
                }
            }

            // The 3-pixel shift left and up pairs with the 6 added to the widths, leaving 3 pixels
            // on either side of the text rectangle.
            Canvas.SetLeft(_inpuTextBox, graphicsText.TextTargetRectangle.Left - 3);
            Canvas.SetTop(_inpuTextBox, graphicsText.TextTargetRectangle.Top - 3);

            _inpuTextBox.Focus();
        }

        #endregion
    }
}
