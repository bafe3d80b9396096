/*
 * Binds the line style of one chart graphic (color, opacity, thickness and dash type) to three
 * child picker controls, without the background options. SetProperties loads the graphic's values
 * into the pickers and then makes it the edit target. Each picker change handler writes its value
 * to that graphic, redraws through ChartFunction.RefreshDrawing, and reports through
 * DrawlineCbasControl.SendActionInPage. With no target stored, the handlers do nothing.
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
    /// LinePropertySettingCtl.xaml 的交互逻辑
    /// </summary>
    public partial class LinePropertySettingCtl : UserControl
    {
        /// <summary>
        /// Null until SetProperties finishes; the handlers check it so that filling the pickers
        /// does not echo values back to the graphic.
        /// </summary>
        private GraphicsBase _currentLineGraphic = null;

        private string _brushKey;
        /// <summary>
        /// The setter forwards to the picker; the getter returns this cached value, which picker
        /// edits do not update.
        /// </summary>
        public string BrushKey
        {
            set
            {
                _brushKey = value;
                LineColorAndOpacityBtn.BrushKey = value;
            }
            get
            {
                return _brushKey;
            }
        }

        private double _opacity;
        public double BrushOpacity
        {
            set
            {
                _opacity = value;
                LineColorAndOpacityBtn.BrushOpacity = value;
            }
            get
            {
                return _opacity;
            }
        }

        private int _lineThickness;
        public int LineThickness
        {
            set
            {
                _lineThickness = value;
                LineThicknessCtl.LineThickness = value;
            }
            get
            {
                return _lineThickness;
            }
        }

        private int _dashLineType;
        public int DashLineType
        {
            set
            {
                _dashLineType = value;
                LineTypeCtl.LineType = value;
            }
            get
            {
                return _dashLineType;
            }
        }

        public LinePropertySettingCtl()
        {
            this.InitializeComponent();

            // Color and opacity come from one button, which raises a separate event for each.
            this.LineColorAndOpacityBtn.BrushKeyChangedEvent += LineColorAndOpacityBtn_BrushKeyChangedEvent;
            this.LineColorAndOpacityBtn.OpacityChangedEvent += LineColorAndOpacityBtn_OpacityChangedEvent;
            this.LineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            this.LineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;
        }

        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string brushKey)
        {
            // Guards against edits that arrive before a graphic is loaded or while SetProperties
            // is running.
            if (_currentLineGraphic != null) 
            {
                _currentLineGraphic.LineBrushKey = brushKey;
                _currentLineGraphic.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线", "线条颜色", "修改");
            }
        }

        private void LineColorAndOpacityBtn_OpacityChangedEvent(ColorAndOpacityButton arg1, Double opacity)
        {
            if (_currentLineGraphic != null)
            {
                _currentLineGraphic.LineOpacity = opacity;
                _currentLineGraphic.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线", "线条透明度", "修改");
            }
        }

        private void LineTypeCtl_LineTypeChangedEvent(LineTypeSelectButton arg1, int lineType)
        {
            if (_currentLineGraphic != null)
            {
                _currentLineGraphic.DashLineType = lineType;
                _currentLineGraphic.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线", "虚线类型", "修改");
            }
        }

        private void LineThicknessCtl_LineThicknessChangedEvent(LineThicknessSelectButton arg1, int lineThickness)
        {
            if (_currentLineGraphic != null)
            {
                // The chart is redrawn after each single-property change so it reflects that
                // change immediately.
                _currentLineGraphic.LineThickness = lineThickness;
                _currentLineGraphic.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线", "线条粗细", "修改");
            }
        }

        /// <summary>
        /// Clears the target before filling the pickers so any change events they raise are
        /// ignored, then attaches the graphic. The cast to int drops any fraction, so a thickness
        /// of 1.5 shows as 1.
        /// </summary>
        public void SetProperties(GraphicsBase graphic)
        {
            _currentLineGraphic = null;
            this.BrushKey = graphic.LineBrushKey;
            this.BrushOpacity = graphic.LineOpacity;
            this.LineThickness = (int)graphic.LineThickness;
            this.DashLineType = graphic.DashLineType;
            _currentLineGraphic = graphic;
        }
    }
}
