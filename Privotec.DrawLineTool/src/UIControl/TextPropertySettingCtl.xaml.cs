/*
 * A WPF panel that edits the font, border and background settings of a GraphicsTextBase on a
 * chart. SetProperties copies a graphic's values into the child controls and only then stores the
 * graphic in _currentGraph. From that point, each control event writes its value back to that
 * graphic, calls ChartFunction.RefreshDrawing and reports the change through
 * Util.DrawlineCbasControl.SendActionInPage. While _currentGraph is null, every handler returns
 * early, so loading values never writes them back. The three arrow marker types get a reduced
 * layout with the border controls hidden.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.UIControl;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace Privotec.DrawLineTool.UIControl
{
    /// <summary>
    /// TextPropertySettingCtl.xaml 的交互逻辑
    /// </summary>
    public partial class TextPropertySettingCtl
    {
        #region Const variable

        /// <summary>
        /// Keys are the family names stored on graphics and used as SelectedValue by
        /// TextFontFamilyName and FontFamilyCbb_SelectionChanged; the values are the display names.
        /// </summary>
        private Dictionary<string,string> FontNameDic= new Dictionary<string, string>()
        {
            {"SimSun","宋体"},
            {"SimHei", "黑体"},
            {"KaiTi","楷体"},
            {"FangSong","仿宋"}
        };

        /// <summary>
        /// Keys must stay double, because FontSizeCbb_SelectionChanged unboxes SelectedValue with a
        /// double cast and TextFontSize looks sizes up by double.
        /// </summary>
        private Dictionary<double,string> FontSizeDic = new Dictionary<double, string>()
        {
            {10,"10"},
            {12,"12"},
            {14,"14"},
            {16,"16"},
            {20,"20"},
            {24,"24"},
            {28,"28"},
            {32,"32"}
        };

        #endregion


        #region Private varialbe

        /// <summary>
        /// The graphic being edited. It is null before the first SetProperties and while
        /// SetProperties loads values, which makes every handler ignore control events.
        /// </summary>
        private GraphicsTextBase _currentGraph;
        /// <summary>
        /// Toggle states for bold and underline; the mouse-down handlers flip them, and
        /// Border_MouseLeave reads them to keep a toggled-on button highlighted.
        /// </summary>
        private bool _isBold;
        private bool _underline;

        private string _textFontFamilyName;
        private string _textFontBrushKey;

        private string _brushKey;
        private double _textBorderOpacity;
        private int _lineThickness;
        private int _dashLineType;
        private bool _borderVisible;

        private bool _backgroundVisible;
        private string _backgroundBrushKey;
        private double _textBackgroundOpacity;
        private double _textFontSize;

        #endregion

        #region Ctor

        /// <summary>
        /// Items and the initial index 0 are set before the SelectionChanged handlers are attached,
        /// so those first selections do not run the handlers.
        /// </summary>
        public TextPropertySettingCtl()
        {
            InitializeComponent();
            this.FontFamilyCbb.ItemsSource = FontNameDic;
            this.FontFamilyCbb.SelectedIndex = 0;
            this.FontSizeCbb.ItemsSource = FontSizeDic;
            this.FontSizeCbb.SelectedIndex = 0;
            this.FontColorSelectCtl.FontBrushKeyChangedEvent+= FontColorSelectCtl_FontBrushKeyChangedEvent;
            this.FontFamilyCbb.SelectionChanged+=FontFamilyCbb_SelectionChanged;
            this.FontSizeCbb.SelectionChanged+=FontSizeCbb_SelectionChanged;
            this.LineColorAndOpacityBtn.BrushKeyChangedEvent+= LineColorAndOpacityBtn_BrushKeyChangedEvent;
            this.LineColorAndOpacityBtn.OpacityChangedEvent+= LineColorAndOpacityBtn_OpacityChangedEvent;
            this.LineThicknessCtl.LineThicknessChangedEvent+= LineThicknessCtl_LineThicknessChangedEvent;
            this.LineTypeCtl.LineTypeChangedEvent+= LineTypeCtl_LineTypeChangedEvent;
            this.MosaicBtn.BrushKeyChangedEvent+= MosaicBtn_BrushKeyChangedEvent;
            this.MosaicBtn.OpacityChangedEvent+= MosaicBtn_OpacityChangedEvent;
        }

        #endregion

        #region About property

        /// <summary>
        /// A null or empty name is stored but leaves the combo box alone. A name not in FontNameDic
        /// falls back to SimSun in the combo while the field keeps the given name; for example,
        /// "Arial" leaves the field as "Arial" and shows SimSun.
        /// </summary>
        public string TextFontFamilyName
        {
            get => _textFontFamilyName;
            set
            {
                _textFontFamilyName = value;
                if (!string.IsNullOrEmpty(value))
                {
                    if (this.FontNameDic.ContainsKey(value))
                    {
                        this.FontFamilyCbb.SelectedValue = value;
                    }
                    else
                    {
                        this.FontFamilyCbb.SelectedValue = "SimSun";
                    }
                }
            }
        }

        public string TextFontBrushKey
        {
            get => _textFontBrushKey;
            set
            {
                _textFontBrushKey = value;
                this.FontColorSelectCtl.BrushKey = value;
            }
        }

        /// <summary>
        /// Only sizes listed in FontSizeDic move the combo box; for example, 18 is stored in the
        /// field while the combo keeps its previous selection.
        /// </summary>
        public double TextFontSize
        {
            get => _textFontSize;
            set
            {
                _textFontSize = value;
                if (this.FontSizeDic.ContainsKey(value))
                {
                    this.FontSizeCbb.SelectedValue = value;
                }
            }
        }

        /// <summary>
        /// The F4 brush marks the toggle as on and F1 as off; the same scheme is used by Underline,
        /// the mouse-down handlers and the hover handlers.
        /// </summary>
        public bool IsBold
        {
            get => _isBold;
            set
            {
                _isBold = value;
                if (value)
                {
                    this.BoldBorder.Background = Theme.Brushes[BrushKeys.F4];
                    _isBold = true;
                }
                else
                {
                    this.BoldBorder.Background = Theme.Brushes[BrushKeys.F1];
                    _isBold = false;
                }
            }
        }

        public bool Underline
        {
            get => _underline;
            set
            {
                if (value)
                {
                    this.UnderlineBorder.Background = Theme.Brushes[BrushKeys.F4];
                }
                else
                {
                    this.UnderlineBorder.Background = Theme.Brushes[BrushKeys.F1];
                }

                _underline = value;
            }
        }


        /// <summary>
        /// This and the following setters only push values into child controls and never touch the
        /// graphic; changes reach the graphic through the child controls' events, which
        /// SetProperties suppresses by nulling _currentGraph.
        /// </summary>
        public string BorderBrushKey
        {
            get => _brushKey;
            set
            {
                _brushKey = value;
                this.LineColorAndOpacityBtn.BrushKey = value;
            }
        }

        public double TextBorderOpacity
        {
            get => _textBorderOpacity;
            set
            {
                _textBorderOpacity = value;
                this.LineColorAndOpacityBtn.BrushOpacity = value;
            }
        }

        public int LineThickness
        {
            get => _lineThickness;
            set
            {
                _lineThickness = value;
                this.LineThicknessCtl.LineThickness = value;
            }
        }

        public int DashLineType
        {
            get => _dashLineType;
            set
            {
                _dashLineType = value;
                this.LineTypeCtl.LineType = value;
            }
        }

        public bool BorderVisible
        {
            get => _borderVisible;
            set
            {
                _borderVisible = value;
                this.BorderCb.IsChecked = value;
            }
        }

        public bool BackgroundVisible
        {
            get => _backgroundVisible;
            set
            {
                _backgroundVisible = value;
                this.BackGroundCb.IsChecked = value;
            }
        }

        public string TextBackgroundBurshKey
        {
            get => _backgroundBrushKey;
            set
            {
                _backgroundBrushKey = value;
                this.MosaicBtn.BrushKey = value;
            }
        }

        public double TextBackgroundOpacity
        {
            get => _textBackgroundOpacity;
            set
            {
                _textBackgroundOpacity = value;
                this.MosaicBtn.ColorOpacity = value;
            }
        }

        #endregion


        #region Event

        /// <summary>
        /// Every value handler follows the same order: return if no graphic is bound, write the
        /// value, redraw the chart, then report the action.
        /// </summary>
        private void FontColorSelectCtl_FontBrushKeyChangedEvent(FontColorSelectButton arg1, string brushKey)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.TextFontBrushKey = brushKey;
                this._currentGraph.ChartFunction.RefreshDrawing();
                Util.DrawlineCbasControl.SendActionInPage("画线", "文本颜色", "修改");
            }
        }

        private void FontFamilyCbb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._currentGraph != null)
            {
                // SelectedValue is a FontNameDic key, so the graphic always receives a listed
                // family name.
                this._currentGraph.TextFontFamilyName = this.FontFamilyCbb.SelectedValue.ToString();
                this._currentGraph.ChartFunction.RefreshDrawing();
                Util.DrawlineCbasControl.SendActionInPage("画线", "字体","修改");
            }
        }

        private void FontSizeCbb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._currentGraph != null)
            {
                // The selection's key is unboxed straight to double, which relies on FontSizeDic's
                // keys being double.
                this._currentGraph.TextFontSize = (double) this.FontSizeCbb.SelectedValue;
                this._currentGraph.ChartFunction.RefreshDrawing();
                Util.DrawlineCbasControl.SendActionInPage("画线", "字体大小","修改");
            }
        }

        private void LineColorAndOpacityBtn_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string brushKey)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.LineBrushKey = brushKey;
                this._currentGraph.ChartFunction.RefreshDrawing();
                Util.DrawlineCbasControl.SendActionInPage("画线", "文本边框颜色","修改");
            }
        }

        private void LineColorAndOpacityBtn_OpacityChangedEvent(ColorAndOpacityButton arg1, double opacity)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.LineOpacity = opacity;
                this._currentGraph.ChartFunction.RefreshDrawing();
                Util.DrawlineCbasControl.SendActionInPage("画线", "文本边框透明度","修改");
            }
        }

        private void LineTypeCtl_LineTypeChangedEvent(LineTypeSelectButton arg1, int lineType)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.DashLineType = lineType;
                this._currentGraph.ChartFunction.RefreshDrawing();
                Util.DrawlineCbasControl.SendActionInPage("画线", "文本边框虚线类型","修改");
            }
        }

        private void LineThicknessCtl_LineThicknessChangedEvent(LineThicknessSelectButton arg1, int lineThickness)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.LineThickness = lineThickness;
                this._currentGraph.ChartFunction.RefreshDrawing();
                Util.DrawlineCbasControl.SendActionInPage("画线", "文本边框粗细","修改");
            }
        }

        /// <summary>
        /// For the three arrow marker types, the chosen colour is also written to LineBrushKey.
        /// SetProperties hides their border controls, so this is the only place the panel sets
        /// their line colour.
        /// </summary>
        private void MosaicBtn_BrushKeyChangedEvent(MosaicColorAndOpacityButton arg1, string brushKey)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.BackgroundBrushKey = brushKey;
                if (this._currentGraph is GraphicsArrowMarkDown || this._currentGraph is GraphicsArrowMarker || this._currentGraph is GraphicsArrowMarkUp)
                {
                    this._currentGraph.LineBrushKey = brushKey;
                }
                this._currentGraph.ChartFunction.RefreshDrawing();
                Util.DrawlineCbasControl.SendActionInPage("画线", "文本背景颜色","修改");
            }
        }

        private void MosaicBtn_OpacityChangedEvent(MosaicColorAndOpacityButton arg1, double opacity)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.BackgroundOpacity = opacity;
                this._currentGraph.ChartFunction.RefreshDrawing();
                Util.DrawlineCbasControl.SendActionInPage("画线", "文本背景透明度","修改");
            }
        }

        /// <summary>
        /// Flips the local state first and then copies it to the graphic. This handler recolours
        /// BoldBorder itself instead of going through the IsBold setter, and it reports before
        /// redrawing.
        /// </summary>
        private void BoldBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this._currentGraph != null)
            {
                _isBold= !_isBold;
                this._currentGraph.TextBold =_isBold ;
                if (_isBold)
                {
                    this.BoldBorder.Background = Theme.Brushes[BrushKeys.F4];
                    Util.DrawlineCbasControl.SendActionInPage("画线", "文本粗体","勾选");
                }
                else
                {
                    this.BoldBorder.Background = Theme.Brushes[BrushKeys.F1];
                    Util.DrawlineCbasControl.SendActionInPage("画线", "文本粗体","取消勾选");
                }
                this._currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// The checked and unchecked handlers for the background and border check boxes also fire
        /// when SetProperties sets IsChecked, but at that point _currentGraph is null, so they
        /// return without writing.
        /// </summary>
        private void BackGroundCb_Checked(object sender, RoutedEventArgs e)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.BackgroundVisible = true;
                this._currentGraph.ChartFunction.RefreshDrawing();
                Util.DrawlineCbasControl.SendActionInPage("画线", "文本背景","勾选");
            }
        }

        private void BackGroundCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.BackgroundVisible = false;
                this._currentGraph.ChartFunction.RefreshDrawing();
                Util.DrawlineCbasControl.SendActionInPage("画线", "文本背景","取消勾选");
            }
        }

        private void BorderCb_Checked(object sender, RoutedEventArgs e)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.BorderVisible = true;
                this._currentGraph.ChartFunction.RefreshDrawing();
                Util.DrawlineCbasControl.SendActionInPage("画线", "文本边框","勾选");
            }
        }

        private void BorderCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this._currentGraph != null)
            {
                this._currentGraph.BorderVisible = false;
                this._currentGraph.ChartFunction.RefreshDrawing();
                Util.DrawlineCbasControl.SendActionInPage("画线", "文本边框","取消勾选");
            }
        }

        /// <summary>
        /// The background of UnderlineBorder is not changed here. It keeps the hover highlight from
        /// Border_MouseEnter, and Border_MouseLeave leaves that highlight in place only while
        /// _underline is true.
        /// </summary>
        private void UnderlineBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this._currentGraph != null)
            {
                this._underline = !this._underline;
                this._currentGraph.TextUnderline = this._underline;
                this._currentGraph.ChartFunction.RefreshDrawing();
                if (this._underline)
                {
                    Util.DrawlineCbasControl.SendActionInPage("画线", "文本下划线","勾选");
                }
                else
                {
                    Util.DrawlineCbasControl.SendActionInPage("画线", "文本下划线","取消勾选");
                }
            }
        }

        /// <summary>
        /// Hover highlight shared by the bold and underline buttons.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Border).Background = Theme.Brushes[BrushKeys.F4];
        }

        /// <summary>
        /// A toggled-on button keeps its F4 highlight when the mouse leaves; any other border
        /// returns to F1.
        /// </summary>
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            var border = (sender as Border);
            if ((border == this.BoldBorder && this._isBold) || (border == this.UnderlineBorder && this._underline))
            {
                return;
            }
            (sender as Border).Background = Theme.Brushes[BrushKeys.F1];
        }

        #endregion

        #region Public method

        /// <summary>
        /// Clears _currentGraph first, because the setters below change IsChecked and
        /// SelectedValue, which raise control events. With no graphic bound, those events do not
        /// write back or report, and the graphic is attached only as the last step. For example,
        /// setting BorderVisible to true runs BorderCb_Checked, which returns immediately.
        /// </summary>
        public void SetProperties(GraphicsTextBase graphic)
        {
            this._currentGraph = null;

            this.TextFontBrushKey = graphic.TextFontBrushKey;
            this.TextFontFamilyName = graphic.TextFontFamilyName;
            this.TextFontSize = graphic.TextFontSize;
            this.IsBold= graphic.TextBold;
            this.Underline = graphic.TextUnderline;
            this.TextBorderOpacity = graphic.LineOpacity;
            // Arrow markers hide the border check box, the background check box and the border
            // panel, show BackGroundTb and collapse the third row. Their border visibility,
            // colour, thickness and dash type are not loaded, so those controls keep whatever
            // values they held before.
            if (graphic is GraphicsArrowMarkUp || graphic is GraphicsArrowMarkDown || graphic is GraphicsArrowMarker)
            {
                this.BackGroundCb.Visibility = Visibility.Collapsed;
                this.BorderCb.Visibility = Visibility.Collapsed;
                this.BorderDp.Visibility = Visibility.Collapsed;
                this.BackGroundTb.Visibility = Visibility.Visible;
                this.ThirdRow.Height = new GridLength(0);
            }
            else
            {
                // Restores the 32-pixel third row and the border controls, which an earlier arrow
                // marker may have hidden.
                this.ThirdRow.Height = new GridLength(32);
                this.BackGroundTb.Visibility = Visibility.Collapsed;
                this.BackGroundCb.Visibility = Visibility.Visible;
                this.BorderCb.Visibility = Visibility.Visible;
                this.BorderDp.Visibility = Visibility.Visible;
                this.BorderVisible= graphic.BorderVisible;
                this.BorderBrushKey = graphic.LineBrushKey;
                // The int cast drops any fraction; for example, a thickness of 2.7 is shown as 2.
                this.LineThickness = (int) graphic.LineThickness;
                this.DashLineType = graphic.DashLineType;
            }
            // Background settings are loaded for every graphic type, including the arrow markers.
            this.BackgroundVisible = graphic.BackgroundVisible;
            this.TextBackgroundBurshKey = graphic.BackgroundBrushKey;
            this.TextBackgroundOpacity = graphic.BackgroundOpacity;
            this._currentGraph = graphic;
        }

        #endregion
    }
}
