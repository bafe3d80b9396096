/*
 * Mirrors the style of one chart graphic in a set of child picker controls and writes user edits
 * back to it; the style covers line color, opacity, thickness and dash type, plus background
 * visibility, color and opacity. SetProperties fills the pickers from a graphic and only then
 * stores it as the current target. Each picker event handler copies its new value onto that
 * graphic, calls RefreshDrawing on its ChartFunction, and reports the change through
 * DrawlineCbasControl.SendActionInPage. While no graphic is stored, every handler does nothing.
 */
using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.Util;

using System;
using System.Windows;
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UIControl
{
    /// <summary>
    /// GrphPropertySettingCtl.xaml 的交互逻辑
    /// </summary>
    public partial class GrphPropertySettingCtl : UserControl
    {
        /// <summary>
        /// Target of user edits; null until the first SetProperties call completes, and reset to
        /// null at the start of each SetProperties call.
        /// </summary>
        private GraphicsBase _currentGraph = null;

        private string _graphicBrushKey;
        /// <summary>
        /// Each public property below caches its value in a field and pushes it to one child
        /// control; the getter returns the last value set here, not what the child currently shows.
        /// </summary>
        public string GraphicBrushKey
        {
            set
            {
                _graphicBrushKey = value;
                LineColorAndOpacityBtn.BrushKey = value;
            }
            get
            {
                return _graphicBrushKey;
            }
        }

        private double _graphicOpacity;
        public double GraphicOpacity
        {
            set
            {
                _graphicOpacity = value;
                LineColorAndOpacityBtn.BrushOpacity = value;
            }
            get
            {
                return _graphicOpacity;
            }
        }

        private int _graphicLineThickness;
        public int GraphicLineThickness
        {
            set
            {
                _graphicLineThickness = value;
                LineThicknessCtl.LineThickness = value;
            }
            get
            {
                return _graphicLineThickness;
            }
        }

        private int _graphicDashLineType;
        public int GraphicsDashLineType
        {
            set
            {
                _graphicDashLineType = value;
                LineTypeCtl.LineType = value;
            }
            get
            {
                return _graphicDashLineType;
            }
        }

        private bool _graphicBackgroundVisible;
        public bool GraphicBackgroundVisible
        {
            set
            {
                _graphicBackgroundVisible = value;
                // Setting IsChecked to a different value raises the check box's Checked or
                // Unchecked event.
                BackGroundCb.IsChecked = value;
            }
            get
            {
                return _graphicBackgroundVisible;
            }
        }

        private string _graphicBackgroundBrushKey;
        public string GraphicBackgroundBurshKey
        {
            set
            {
                _graphicBackgroundBrushKey = value;
                MosaicBtn.BrushKey = value;
            }
            get
            {
                return _graphicBackgroundBrushKey;
            }
        }

        private double _graphicBackgroundOpacity; 
        public double GraphicBackgroundOpacity
        {
            set
            {
                _graphicBackgroundOpacity = value;
                MosaicBtn.ColorOpacity = value;
            }
            get
            {
                return _graphicBackgroundOpacity;
            }
        }

        public GrphPropertySettingCtl()
        {
            this.InitializeComponent();

            // These subscriptions connect each picker's change event to a handler that applies the
            // value to _currentGraph.
            this.LineColorAndOpacityBtn.BrushKeyChangedEvent += LineColorAndOpacityBtn_BrushKeyChangedEvent;
            this.LineColorAndOpacityBtn.OpacityChangedEvent += LineColorAndOpacityBtn_OpacityChangedEvent;
            this.LineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            this.LineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;
            this.MosaicBtn.BrushKeyChangedEvent += MosaicBtn_BrushKeyChangedEvent;
            this.MosaicBtn.OpacityChangedEvent += MosaicBtn_OpacityChangedEvent;
        }

        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string brushKey)
        {
            // Skipped while SetProperties is filling the pickers or before any graphic is shown,
            // so loading values never writes back or sends an action.
            if (_currentGraph != null) 
            {
                _currentGraph.LineBrushKey = brushKey;
                // Assigning the property only stores it on the graphic; redrawing its chart is
                // what makes the new color visible.
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线", "线条颜色", "修改");
            }
        }

        private void LineColorAndOpacityBtn_OpacityChangedEvent(ColorAndOpacityButton arg1, Double opacity)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineOpacity = opacity;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线", "线条透明度", "修改");
            }
        }

        private void LineTypeCtl_LineTypeChangedEvent(LineTypeSelectButton arg1, int lineType)
        {
            if (_currentGraph != null)
            {
                _currentGraph.DashLineType = lineType;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线", "虚线类型", "修改");
            }
        }

        private void LineThicknessCtl_LineThicknessChangedEvent(LineThicknessSelectButton arg1, int lineThickness)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineThickness = lineThickness;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线", "线条粗细", "修改");
            }
        }


        private void MosaicBtn_BrushKeyChangedEvent(MosaicColorAndOpacityButton arg1, string brushKey)
        {
            if (_currentGraph != null) 
            {
                _currentGraph.BackgroundBrushKey = brushKey;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线", "背景颜色", "修改");
            }
        }

        private void MosaicBtn_OpacityChangedEvent(MosaicColorAndOpacityButton arg1, double opacity)
        {
            if (_currentGraph != null)
            {
                _currentGraph.BackgroundOpacity = opacity;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线", "背景透明度", "修改");
            }
        }

        private void BackGroundCb_Checked(object sender, RoutedEventArgs e)
        {
            // Also requires the graphic's background to be hidden, so a check that already matches
            // the current state causes no redraw and no action report.
            if (_currentGraph != null&& _currentGraph.BackgroundVisible==false)
            {
                _currentGraph.BackgroundVisible = true;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线", "图形背景", "勾选");
            }
        }

        private void BackGroundCb_Unchecked(object sender, RoutedEventArgs e)
        {
            // Mirror of the checked case: this acts only when the background is currently shown.
            if (_currentGraph != null && _currentGraph.BackgroundVisible == true)
            {
                _currentGraph.BackgroundVisible = false;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线", "图形背景", "取消勾选");
            }
        }

        /// <summary>
        /// Order matters: _currentGraph is cleared first so any change events the pickers fire
        /// while being filled hit the null guard in the handlers, and the graphic is attached last.
        /// A null graphic throws at the first property read, leaving _currentGraph null.
        /// </summary>
        public void SetProperties(GraphicsBase graphic)
        {
            _currentGraph = null;
            this.GraphicBrushKey = graphic.LineBrushKey;
            this.GraphicOpacity = graphic.LineOpacity;
            // If the thickness is fractional, the cast truncates it, so a thickness of 2.7 shows
            // as 2 in the picker.
            this.GraphicLineThickness = (int)graphic.LineThickness;
            this.GraphicBackgroundVisible = graphic.BackgroundVisible;
            this.GraphicBackgroundBurshKey = graphic.BackgroundBrushKey;
            this.GraphicBackgroundOpacity = graphic.BackgroundOpacity;
            // The dash-type picker is made visible before it receives the graphic's dash type.
            LineTypeCtl.Visibility = Visibility.Visible;
            this.GraphicsDashLineType = graphic.DashLineType;

            _currentGraph = graphic;
        }
    }
}
