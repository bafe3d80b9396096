/*
 * Shows and edits the line settings of a multi-line drawing graphic. SetProperties first clears
 * _currentGraph. It then copies the graphic's shared style and its first twenty sorted line
 * configs (scale, checked state, fill brush and opacity) into the controls, and stores the graphic
 * only at the end. After that, each handler writes one user edit back to the graphic, redraws
 * through ChartFunction.RefreshDrawing and reports the action with
 * DrawlineCbasControl.SendActionInPage. Per-line controls are matched to their config by parsing
 * the control's Tag as an integer and passing it to GetLineConfig.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.UIControl
{
    /// <summary>
    /// MultiLinesPropertySettingCtl.xaml 的交互逻辑
    /// </summary>
    public partial class MultiLinesPropertySettingCtl
    {
        #region 成员变量
        /// <summary>
        /// The graphic being edited. It is null before the first SetProperties call and while
        /// SetProperties fills the controls, and every handler checks it before touching the
        /// graphic, so control changes in those windows are not written back.
        /// </summary>
        private GraphicsMultiScaleLinesBase _currentGraph;
        #endregion

        #region 构造与初始化
        public MultiLinesPropertySettingCtl()
        {
            InitializeComponent();
            // The four shared-style controls edit properties of the whole graphic, not of a single
            // line.
            MultiLineColorAndOpacityBtn.BrushKeyChangedEvent += LineColorAndOpacityBtn_BrushKeyChangedEvent;
            MultiLineColorAndOpacityBtn.OpacityChangedEvent += LineColorAndOpacityBtn_OpacityChangedEvent;
            MultiLineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            MultiLineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;

            // All twenty per-line color buttons share the same two handlers and are told apart
            // only by their Tag. A new row needs a numeric Tag and both of its events subscribed
            // here.
            Line1ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line2ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line3ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line4ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line5ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line6ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line7ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line8ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line9ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line10ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line1ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line2ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line3ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line4ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line5ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line6ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line7ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line8ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line9ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line10ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;

            Line11ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line12ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line13ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line14ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line15ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line16ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line17ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line18ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line19ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line20ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line11ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line12ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line13ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line14ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line15ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line16ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line17ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line18ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line19ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line20ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
        }
        #endregion

        #region 属性
        private string _multibrushKey;
        /// <summary>
        /// The setter updates the field and the button's displayed key but not _currentGraph; the
        /// graphic only changes when the button raises BrushKeyChangedEvent.
        /// </summary>
        public string MultiBrushKey
        {
            get
            {
                return _multibrushKey;
            }
            set
            {
                _multibrushKey = value;
                MultiLineColorAndOpacityBtn.BrushKey = value;
            }
        }
        private double _multiopacity;

        /// <summary>
        /// Same pattern as MultiBrushKey: it keeps the stored value and the button's displayed
        /// opacity in step, without touching the graphic.
        /// </summary>
        public double MultiBrushOpacity
        {
            get
            {
                return _multiopacity;
            }
            set
            {
                _multiopacity = value;
                MultiLineColorAndOpacityBtn.BrushOpacity = value;
            }
        }
        private int _multilineThickness;
        /// <summary>
        /// It pushes the thickness into the selector for display only; the graphic is updated by
        /// LineThicknessCtl_LineThicknessChangedEvent.
        /// </summary>
        public int MultiLineThickness
        {
            get
            {
                return _multilineThickness;
            }
            set
            {
                _multilineThickness = value;
                MultiLineThicknessCtl.LineThickness = value;
            }
        }
        private int _multidashLineType;
        /// <summary>
        /// It shows the dash type in the selector; SetProperties hides that selector for several
        /// graphic types, but the value is still assigned.
        /// </summary>
        public int MultiDashLineType
        {
            get
            {
                return _multidashLineType;
            }
            set
            {
                _multidashLineType = value;
                MultiLineTypeCtl.LineType = value;
            }
        }
        #endregion

        #region 页面事件
        /// <summary>
        /// Filters typed characters before they reach the box. Setting Handled drops the character,
        /// so with "0.5" already in the box a second "." is refused. Any other text goes through
        /// DrawlineUtil.isNumberic, and characters it rejects are dropped too.
        /// </summary>
        private void LineTb_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            var tb = sender as TextBox;
            if (e.Text == ".")
            {
                if (tb.Text.Contains("."))
                {
                    e.Handled = true;
                }
            }
            else if (!DrawlineUtil.isNumberic(e.Text))
            {
                e.Handled = true;
            }

        }

        /// <summary>
        /// Applies the chosen brush key as the single line color of the whole graphic, then redraws
        /// it.
        /// </summary>
        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string brushKey)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineBrushKey = brushKey;
                _currentGraph.ChartFunction.RefreshDrawing();
                // Each successful edit in this class ends with the same kind of call: a redraw,
                // then one SendActionInPage report with three fixed label strings naming the edit.
                DrawlineCbasControl.SendActionInPage("画线", "线条颜色", "修改");
            }
        }
        /// <summary>
        /// Sets the shared line opacity of the whole graphic; nothing happens until SetProperties
        /// has stored a graphic.
        /// </summary>
        private void LineColorAndOpacityBtn_OpacityChangedEvent(ColorAndOpacityButton arg1, double opacity)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineOpacity = opacity;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线", "线条透明度", "修改");
            }
        }

        /// <summary>
        /// Sets the dash type for the whole graphic. For graphic types where SetProperties
        /// collapses the selector, the user cannot reach this handler through that control.
        /// </summary>
        private void LineTypeCtl_LineTypeChangedEvent(LineTypeSelectButton arg1, int lineType)
        {
            if (_currentGraph != null)
            {
                _currentGraph.DashLineType = lineType;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线", "虚线类型", "修改");
            }
        }
        /// <summary>
        /// Sets the shared line thickness; the int from the selector is assigned to
        /// _currentGraph.LineThickness.
        /// </summary>
        private void LineThicknessCtl_LineThicknessChangedEvent(LineThicknessSelectButton arg1, int lineThickness)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineThickness = lineThickness;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线", "线条粗细", "修改");
            }
        }
        /// <summary>
        /// Turns one configured line on. The line is chosen by parsing the checkbox's Tag as an
        /// integer; a Tag that does not parse makes the handler do nothing.
        /// </summary>
        private void LineCb_Checked(object sender, RoutedEventArgs e)
        {
            var cb = e.OriginalSource as CheckBox;
            int index;
            if (_currentGraph != null && int.TryParse(cb.Tag.ToString(), out index))
            {
                // GetLineConfig may return null, and ChartFunction is checked as well; in either
                // case the edit, the redraw and the report are all skipped.
                var item = _currentGraph.GetLineConfig(index);
                if (item != null && _currentGraph.ChartFunction != null)
                {
                    item.IsChecked = true;
                    _currentGraph.ChartFunction.RefreshDrawing();
                    DrawlineCbasControl.SendActionInPage("画线", "配置线", "勾选");
                }
            }
        }

        /// <summary>
        /// Mirror of LineCb_Checked: it clears IsChecked on the config selected by the Tag and
        /// reports an uncheck instead.
        /// </summary>
        private void LineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            var cb = e.OriginalSource as CheckBox;
            int index;
            if (_currentGraph != null && cb != null && int.TryParse(cb.Tag.ToString(), out index))
            {
                var item = _currentGraph.GetLineConfig(index);
                if (item != null && _currentGraph.ChartFunction != null)
                {
                    item.IsChecked = false;
                    _currentGraph.ChartFunction.RefreshDrawing();
                    DrawlineCbasControl.SendActionInPage("画线", "配置线", "取消勾选");
                }
            }
        }

        /// <summary>
        /// Writes a line's scale value from its text box. Text that does not parse as a double,
        /// such as an empty box or a lone ".", leaves the stored scale unchanged.
        /// </summary>
        private void LineTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = e.OriginalSource as TextBox;
            double val;
            if (_currentGraph != null && tb != null && double.TryParse(tb.Text, out val))
            {
                // Clamps to 1000. If "1500" is entered, the box is rewritten to "1000" and 1000 is
                // stored. Assigning tb.Text raises TextChanged again with "1000", which passes
                // this check unchanged.
                if (val > 1000)
                {
                    val = 1000;
                    tb.Text = "1000";
                    // Moves the caret to the end of the replaced text so further typing continues
                    // after "1000" rather than at the start.
                    tb.SelectionStart = tb.Text.Length;
                    e.Handled = true;
                }
                int index;
                // The Tag is parsed only after clamping, so the clamped value is the one stored in
                // the config.
                if (int.TryParse(tb.Tag.ToString(), out index))
                {
                    var item = _currentGraph.GetLineConfig(index);
                    if (item != null && _currentGraph.ChartFunction != null)
                    {
                        item.Scale = val;
                        _currentGraph.ChartFunction.RefreshDrawing();
                        DrawlineCbasControl.SendActionInPage("画线", "配置线参数", "修改");
                    }
                }
            }

        }
        /// <summary>
        /// Sets one line's background brush key; the sending button's Tag picks the config, and the
        /// same handler serves all twenty buttons.
        /// </summary>
        private void BackgroundColorBtn_BrushKeyChangedEvent(MosaicColorAndOpacityButton btn, string brushKey)
        {
            int index;
            if (_currentGraph != null && int.TryParse(btn.Tag.ToString(), out index))
            {
                var item = _currentGraph.GetLineConfig(index);
                if (item != null && _currentGraph.ChartFunction != null)
                {
                    item.Brushkey = brushKey;
                    _currentGraph.ChartFunction.RefreshDrawing();
                    DrawlineCbasControl.SendActionInPage("画线", "配置线背景颜色", "修改");
                }
            }
        }
        /// <summary>
        /// Sets one line's background opacity, choosing the config by the button's Tag in the same
        /// way as the brush handler.
        /// </summary>
        private void BackgroundColorBtn_OpacityChangedEvent(MosaicColorAndOpacityButton btn, double opacity)
        {
            int index;
            if (_currentGraph != null && int.TryParse(btn.Tag.ToString(), out index))
            {
                var item = _currentGraph.GetLineConfig(index);
                if (item != null && _currentGraph.ChartFunction != null)
                {
                    item.Opacity = opacity;
                    _currentGraph.ChartFunction.RefreshDrawing();
                    DrawlineCbasControl.SendActionInPage("画线", "配置线背景透明度", "修改");
                }
            }
        }

        #endregion

        #region 公共方法
        /// <summary>
        /// Loads a graphic into the panel. _currentGraph is nulled first, so any handler raised
        /// while the controls are being filled does nothing and reports nothing. The graphic is
        /// stored again only on the last line.
        /// </summary>
        public void SetProperties(GraphicsMultiScaleLinesBase graphic)
        {
            _currentGraph = null;
            // These graphic types hide the dash-type selector; for all other types it is shown
            // again, because the panel is reused across graphics.
            if (graphic is GraphicsGoldenSectionLine || graphic is GraphicsSpeedResistance || graphic is GraphicsTargetMeasureLine
                || graphic is GraphicsAndrewPichForkLine || graphic is GraphicsRegressionTrend || graphic is GraphicsPercentageLine)
            {
                MultiLineTypeCtl.Visibility = Visibility.Collapsed;
            }
            else
            {
                MultiLineTypeCtl.Visibility = Visibility.Visible;
            }
            //配置条数不足时重新加载默认配置
            if (graphic.LineConfigs.Count < 20)
            {
                graphic.ResetDefaultValue();
            }
            // Row n shows the config with the n-th smallest Index, so with Indexes 1..20, row 1
            // gets Index 1. The handlers find configs through GetLineConfig(Tag), so each row's
            // Tags must select the same config this ordering puts in that row.
            var configs = graphic.LineConfigs.OrderBy(x => x.Index).ToList();
            // "F3" always shows three decimals: a scale of 1 appears as "1.000" and 0.618 as
            // "0.618". Any TextChanged that runs here finds _currentGraph null, so this text is
            // not parsed back into the config.
            Line1Tb.Text = configs[0].Scale.ToString("F3");
            Line2Tb.Text = configs[1].Scale.ToString("F3");
            Line3Tb.Text = configs[2].Scale.ToString("F3");
            Line4Tb.Text = configs[3].Scale.ToString("F3");
            Line5Tb.Text = configs[4].Scale.ToString("F3");
            Line6Tb.Text = configs[5].Scale.ToString("F3");
            Line7Tb.Text = configs[6].Scale.ToString("F3");
            Line8Tb.Text = configs[7].Scale.ToString("F3");
            Line9Tb.Text = configs[8].Scale.ToString("F3");
            Line10Tb.Text = configs[9].Scale.ToString("F3");
            Line11Tb.Text = configs[10].Scale.ToString("F3");
            Line12Tb.Text = configs[11].Scale.ToString("F3");
            Line13Tb.Text = configs[12].Scale.ToString("F3");
            Line14Tb.Text = configs[13].Scale.ToString("F3");
            Line15Tb.Text = configs[14].Scale.ToString("F3");
            Line16Tb.Text = configs[15].Scale.ToString("F3");
            Line17Tb.Text = configs[16].Scale.ToString("F3");
            Line18Tb.Text = configs[17].Scale.ToString("F3");
            Line19Tb.Text = configs[18].Scale.ToString("F3");
            Line20Tb.Text = configs[19].Scale.ToString("F3");
            // Assigning IsChecked can raise Checked or Unchecked; because _currentGraph is still
            // null, the handlers leave the configs unchanged and send no report.
            Line1Cb.IsChecked = configs[0].IsChecked;
            Line2Cb.IsChecked = configs[1].IsChecked;
            Line3Cb.IsChecked = configs[2].IsChecked;
            Line4Cb.IsChecked = configs[3].IsChecked;
            Line5Cb.IsChecked = configs[4].IsChecked;
            Line6Cb.IsChecked = configs[5].IsChecked;
            Line7Cb.IsChecked = configs[6].IsChecked;
            Line8Cb.IsChecked = configs[7].IsChecked;
            Line9Cb.IsChecked = configs[8].IsChecked;
            Line10Cb.IsChecked = configs[9].IsChecked;
            Line11Cb.IsChecked = configs[10].IsChecked;
            Line12Cb.IsChecked = configs[11].IsChecked;
            Line13Cb.IsChecked = configs[12].IsChecked;
            Line14Cb.IsChecked = configs[13].IsChecked;
            Line15Cb.IsChecked = configs[14].IsChecked;
            Line16Cb.IsChecked = configs[15].IsChecked;
            Line17Cb.IsChecked = configs[16].IsChecked;
            Line18Cb.IsChecked = configs[17].IsChecked;
            Line19Cb.IsChecked = configs[18].IsChecked;
            Line20Cb.IsChecked = configs[19].IsChecked;
            // A wave ruler hides every per-line color button and skips loading their brush and
            // opacity, so the hidden buttons keep whatever values an earlier graphic gave them.
            if (graphic is GraphicsWaveRuler)
            {
                Line1ColorBtn.Visibility = Visibility.Collapsed;
                Line2ColorBtn.Visibility = Visibility.Collapsed;
                Line3ColorBtn.Visibility = Visibility.Collapsed;
                Line4ColorBtn.Visibility = Visibility.Collapsed;
                Line5ColorBtn.Visibility = Visibility.Collapsed;
                Line6ColorBtn.Visibility = Visibility.Collapsed;
                Line7ColorBtn.Visibility = Visibility.Collapsed;
                Line8ColorBtn.Visibility = Visibility.Collapsed;
                Line9ColorBtn.Visibility = Visibility.Collapsed;
                Line10ColorBtn.Visibility = Visibility.Collapsed;
                Line11ColorBtn.Visibility = Visibility.Collapsed;
                Line12ColorBtn.Visibility = Visibility.Collapsed;
                Line13ColorBtn.Visibility = Visibility.Collapsed;
                Line14ColorBtn.Visibility = Visibility.Collapsed;
                Line15ColorBtn.Visibility = Visibility.Collapsed;
                Line16ColorBtn.Visibility = Visibility.Collapsed;
                Line17ColorBtn.Visibility = Visibility.Collapsed;
                Line18ColorBtn.Visibility = Visibility.Collapsed;
                Line19ColorBtn.Visibility = Visibility.Collapsed;
                Line20ColorBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Visibility is restored explicitly because a wave ruler shown earlier may have
                // collapsed these buttons.
                Line1ColorBtn.Visibility = Visibility.Visible;
                Line2ColorBtn.Visibility = Visibility.Visible;
                Line3ColorBtn.Visibility = Visibility.Visible;
                Line4ColorBtn.Visibility = Visibility.Visible;
                Line5ColorBtn.Visibility = Visibility.Visible;
                Line6ColorBtn.Visibility = Visibility.Visible;
                Line7ColorBtn.Visibility = Visibility.Visible;
                Line8ColorBtn.Visibility = Visibility.Visible;
                Line9ColorBtn.Visibility = Visibility.Visible;
                Line10ColorBtn.Visibility = Visibility.Visible;
                Line11ColorBtn.Visibility = Visibility.Visible;
                Line12ColorBtn.Visibility = Visibility.Visible;
                Line13ColorBtn.Visibility = Visibility.Visible;
                Line14ColorBtn.Visibility = Visibility.Visible;
                Line15ColorBtn.Visibility = Visibility.Visible;
                Line16ColorBtn.Visibility = Visibility.Visible;
                Line17ColorBtn.Visibility = Visibility.Visible;
                Line18ColorBtn.Visibility = Visibility.Visible;
                Line19ColorBtn.Visibility = Visibility.Visible;
                Line20ColorBtn.Visibility = Visibility.Visible;
                // Row n's button takes the brush key of configs[n-1], the same sorted list used
                // for the scale boxes.
                Line1ColorBtn.BrushKey = configs[0].Brushkey;
                Line2ColorBtn.BrushKey = configs[1].Brushkey;
                Line3ColorBtn.BrushKey = configs[2].Brushkey;
                Line4ColorBtn.BrushKey = configs[3].Brushkey;
                Line5ColorBtn.BrushKey = configs[4].Brushkey;
                Line6ColorBtn.BrushKey = configs[5].Brushkey;
                Line7ColorBtn.BrushKey = configs[6].Brushkey;
                Line8ColorBtn.BrushKey = configs[7].Brushkey;
                Line9ColorBtn.BrushKey = configs[8].Brushkey;
                Line10ColorBtn.BrushKey = configs[9].Brushkey;
                Line11ColorBtn.BrushKey = configs[10].Brushkey;
                Line12ColorBtn.BrushKey = configs[11].Brushkey;
                Line13ColorBtn.BrushKey = configs[12].Brushkey;
                Line14ColorBtn.BrushKey = configs[13].Brushkey;
                Line15ColorBtn.BrushKey = configs[14].Brushkey;
                Line16ColorBtn.BrushKey = configs[15].Brushkey;
                Line17ColorBtn.BrushKey = configs[16].Brushkey;
                Line18ColorBtn.BrushKey = configs[17].Brushkey;
                Line19ColorBtn.BrushKey = configs[18].Brushkey;
                Line20ColorBtn.BrushKey = configs[19].Brushkey;
                // Opacity is loaded into ColorOpacity after the brush key, again taken from the
                // sorted configs row by row.
                Line1ColorBtn.ColorOpacity = configs[0].Opacity;
                Line2ColorBtn.ColorOpacity = configs[1].Opacity;
                Line3ColorBtn.ColorOpacity = configs[2].Opacity;
                Line4ColorBtn.ColorOpacity = configs[3].Opacity;
                Line5ColorBtn.ColorOpacity = configs[4].Opacity;
                Line6ColorBtn.ColorOpacity = configs[5].Opacity;
                Line7ColorBtn.ColorOpacity = configs[6].Opacity;
                Line8ColorBtn.ColorOpacity = configs[7].Opacity;
                Line9ColorBtn.ColorOpacity = configs[8].Opacity;
                Line10ColorBtn.ColorOpacity = configs[9].Opacity;
                Line11ColorBtn.ColorOpacity = configs[10].Opacity;
                Line12ColorBtn.ColorOpacity = configs[11].Opacity;
                Line13ColorBtn.ColorOpacity = configs[12].Opacity;
                Line14ColorBtn.ColorOpacity = configs[13].Opacity;
                Line15ColorBtn.ColorOpacity = configs[14].Opacity;
                Line16ColorBtn.ColorOpacity = configs[15].Opacity;
                Line17ColorBtn.ColorOpacity = configs[16].Opacity;
                Line18ColorBtn.ColorOpacity = configs[17].Opacity;
                Line19ColorBtn.ColorOpacity = configs[18].Opacity;
                Line20ColorBtn.ColorOpacity = configs[19].Opacity;
            }
            // These go through the property setters, so each one updates both the stored field and
            // the matching shared-style control.
            MultiBrushKey = graphic.LineBrushKey;
            MultiBrushOpacity = graphic.LineOpacity;
            // The explicit cast keeps only the whole part of a fractional thickness: 2.7 becomes
            // 2.
            MultiLineThickness = (int)graphic.LineThickness;
            MultiDashLineType = graphic.DashLineType;
            // This assignment must stay last. Setting _currentGraph earlier would let handlers
            // raised during loading write the loaded values back, redraw the graphic and send edit
            // reports the user never made.
            _currentGraph = graphic;
        }
        #endregion
    }
}
