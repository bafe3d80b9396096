/*
 * Edits the style and two configurable lines of a multi-line chart graphic, writing each change
 * into it and redrawing its chart. SetProperties loads a graphic into the controls, and the
 * handlers then map control changes back, picking the line by each control's Tag. For profit/loss
 * graphics the boxes hold either whole price steps or a percentage of BasePrice, chosen by two
 * linked combo boxes. Percentage edits are only flagged while typing and turned into step-aligned
 * prices on focus loss or through UpdatePercentText. When the control writes the boxes itself, it
 * nulls _currentGraph or clears _cbbEnable so the handlers skip the model.
 */
using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privotec.DrawLineTool.UIControl
{
    public partial class TwoConfigLinePropertySettingCtl : UserControl
    {
        /// <summary>
        /// Bounds for a typed scale; LineTb_TextChanged clamps to them and writes the clamped value
        /// back into the box.
        /// </summary>
        private double _maxScale = 10000;
        private double _minScale = -10000;

        /// <summary>
        /// Graphic being edited. It stays null while SetProperties fills the controls, and is
        /// nulled briefly while percentage text is written, so every handler that checks it leaves
        /// the model alone.
        /// </summary>
        private GraphicsMultiScaleLinesBase _currentGraph;

        /// <summary>
        /// Set by SetProperties: false for profit/loss graphics, true for any other. When true,
        /// LineTb_PreviewTextInput lets a minus sign through.
        /// </summary>
        private bool _allowNegativeValue;
        /// <summary>
        /// Becomes true once SetProperties has loaded a profit/loss graphic. The combo handlers
        /// clear it while they run, so setting SelectedIndex on both boxes cannot re-enter them.
        /// While it is false, LineTb_TextChanged ignores edits for profit/loss graphics.
        /// </summary>
        private bool _cbbEnable;

        /// <summary>
        /// Marks that a percentage-mode box was edited. UpdatePercentScale does nothing unless it
        /// is set, and only ComboBoxItem1_Selected clears it again.
        /// </summary>
        private bool _perctengTBTextChanged;

        private string _brushKey;
        /// <summary>
        /// The setter stores the key and pushes it into the color button; writing to the graphic
        /// happens in the button's change handler, not here.
        /// </summary>
        public string LineBrushKey
        {
            get
            {
                return _brushKey;
            }
            set
            {
                _brushKey = value;
                LineColorAndOpacityBtn.BrushKey = value;
            }
        }

        private double _opacity;
        public double LineBrushOpacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                _opacity = value;
                LineColorAndOpacityBtn.BrushOpacity = value;
            }
        }

        private int _lineThickness;
        public int DrawLineThickness
        {
            get
            {
                return _lineThickness;
            }
            set
            {
                _lineThickness = value;
                LineThicknessCtl.LineThickness = value;
            }
        }

        private int _dashLineType;
        public int LineDashType
        {
            get
            {
                return _dashLineType;
            }
            set
            {
                _dashLineType = value;
                LineTypeCtl.LineType = value;
            }
        }

        /// <summary>
        /// Both line color buttons share one pair of handlers, which tell the lines apart by the
        /// button's Tag.
        /// </summary>
        public TwoConfigLinePropertySettingCtl()
        {
            InitializeComponent();
            LineColorAndOpacityBtn.BrushKeyChangedEvent += LineColorAndOpacityBtn_BrushKeyChangedEvent;
            LineColorAndOpacityBtn.OpacityChangedEvent += LineColorAndOpacityBtn_OpacityChangedEvent;
            LineThicknessCtl.LineThicknessChangedEvent += LineThicknessCtl_LineThicknessChangedEvent;
            LineTypeCtl.LineTypeChangedEvent += LineTypeCtl_LineTypeChangedEvent;
            Line1ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line2ColorBtn.BrushKeyChangedEvent += BackgroundColorBtn_BrushKeyChangedEvent;
            Line1ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
            Line2ColorBtn.OpacityChangedEvent += BackgroundColorBtn_OpacityChangedEvent;
        }

        #region TextBox的输入控制
        /// <summary>
        /// 控制只允许数字输入
        /// </summary>
        private void LineTb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // A dot is refused for a profit/loss graphic in points mode, because its boxes hold
            // whole step counts; otherwise only one dot is allowed per box.
            if (e.Text == ".")
            {                
                if ((this._currentGraph is GraphicsProfitLossbase)
                    && !(this._currentGraph as GraphicsProfitLossbase).IsPercentageMode)
                {
                    e.Handled = true;
                    return;
                } 
                else if(tb.Text.Contains("."))
                {
                    e.Handled = true;
                    return;
                }              
            }
            else if (!DrawlineUtil.isNumberic(e.Text))
            {
                // A minus sign is accepted when the box has none yet. While the selection covers
                // an existing minus, the input is let through.
                if (this._allowNegativeValue)
                {
                    if ((e.Text != "-" || tb.Text.Contains("-")) && !tb.SelectedText.Contains("-"))
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    e.Handled = true;
                }
            }
        }        
        #endregion 

        #region 线条颜色选择
        /// <summary>
        /// 颜色和透明度的事件处理函数
        /// </summary>
        void LineColorAndOpacityBtn_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string lineBrushKey)
        {
            // Like the other style handlers, this one does nothing while _currentGraph is null, so
            // events raised while SetProperties fills the buttons never reach the model.
            if (_currentGraph != null)
            {
                _currentGraph.LineBrushKey = lineBrushKey;
                RefreshGraphics();
            }
        }
        #endregion

        #region 透明度属性事件

        /// <summary>
        /// 事件处理函数
        /// </summary>
        void LineColorAndOpacityBtn_OpacityChangedEvent(ColorAndOpacityButton arg1, double lineBrushOpacity)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineOpacity = lineBrushOpacity;
                RefreshGraphics();
            }
        }
        #endregion

        #region 线段类型设置

        /// <summary>
        /// 线条类型的事件处理函数
        /// </summary>
        void LineTypeCtl_LineTypeChangedEvent(LineTypeSelectButton arg1, int lineDashType)
        {
            if (_currentGraph != null)
            {
                _currentGraph.DashLineType = lineDashType;
                RefreshGraphics();
            }
        }
        #endregion

        #region 线段宽
        /// <summary>
        /// 线条宽度的事件处理函数
        /// </summary>
        void LineThicknessCtl_LineThicknessChangedEvent(LineThicknessSelectButton arg1, int thickness)
        {
            if (_currentGraph != null)
            {
                _currentGraph.LineThickness = thickness;
                RefreshGraphics();
            }
        }
        #endregion

        #region 线条  复选框、文本框、选择单位、背景色


        /// <summary>
        /// 线条选项按钮点击事件处理函数
        /// 将配置修改映射到GraphicsBase模型上
        /// </summary>
        private void LineCb_Checked(object sender, RoutedEventArgs routeEventArgs)
        {
            // The line index comes from the Tag of the CheckBox that raised the event and is
            // passed to GetLineConfig.
            int index;
            if (_currentGraph != null
                && int.TryParse((routeEventArgs.OriginalSource as CheckBox).Tag.ToString(), out index))
            {
                _currentGraph.GetLineConfig(index).IsChecked = true;
                RefreshGraphics();
            }
        }

        private void LineCb_Unchecked(object sender, RoutedEventArgs eventArgs)
        {
            int index;
            if (_currentGraph != null
                && int.TryParse((eventArgs.OriginalSource as CheckBox).Tag.ToString(), out index))
            {
                _currentGraph.GetLineConfig(index).IsChecked = false;
                RefreshGraphics();
            }
        }

        /// <summary>
        /// 线条比例的文本框内容改变事件处理函数
        /// </summary>
        private void LineTb_TextChanged(object sender, TextChangedEventArgs tbEventArgs)
        {
            // Text written while _currentGraph is null (during SetProperties or a percentage
            // rewrite) stops here.
            if (this._currentGraph == null || this._currentGraph.ChartFunction == null || tbEventArgs == null 
                || tbEventArgs.OriginalSource == null)
            {
                return;
            }
            TextBox tb = tbEventArgs.OriginalSource as TextBox;
            if (tb == null)
            {
                return;
            }
           
            double scale;
            // Text that does not parse, such as an empty box or a lone minus sign, leaves the
            // model unchanged until the text becomes a number.
            if (this._currentGraph != null && double.TryParse(tb.Text, out scale))
            {
                // Stops text that the combo handlers write during a mode switch from being taken
                // as a user edit.
                if (this._currentGraph is GraphicsProfitLossbase && !this._cbbEnable)
                {
                    return;
                }

                // Price step of the chart's current security, used to turn a step count into a
                // price offset.
                double step =  DrawlineManager.GetInstance().GetPriceStep(this._currentGraph.ChartFunction.CurrentSecurity);

                int index;
                if (int.TryParse(tb.Tag.ToString(), out index))
                {
                    bool isChanged = false;
                    // Example: typing 12000 becomes 10000, and the caret moves to the end. Writing
                    // tb.Text raises this handler again with the clamped value, which then passes
                    // the range check.
                    if (scale > this._maxScale)
                    {
                        scale= this._maxScale;
                        isChanged = true;
                       
                    }
                    else if (scale < this._minScale)
                    {
                        scale = this._minScale;
                        isChanged = true;
                    }
                    if (isChanged)
                    {
                        tb.Text = scale.ToString();
                        tb.SelectionStart = tb.Text.Length;
                        tbEventArgs.Handled = true;
                    }

                    // A Tag index that has no line config ends the update here.
                    LinePropertyConfig config = this._currentGraph.GetLineConfig(index);                    
                    if (config == null)
                    {
                        return;
                    }

                    GraphicsProfitLossbase profitLossGraphic = this._currentGraph as GraphicsProfitLossbase;
                    if (profitLossGraphic != null)
                    {
                        // Percentage input is not applied while typing. It is converted by
                        // UpdatePercentScale on focus loss or through UpdatePercentText.
                        if (profitLossGraphic.IsPercentageMode)
                        {
                            this._perctengTBTextChanged = true;
                            return;
                        }
                        else
                        {
                            double temp;
                            // In points mode a decimal is rounded to a whole number by rewriting
                            // the box, for example "12.7" becomes "13". The rewrite re-enters this
                            // handler, which applies 13, so this call returns without updating.
                            if (tb.Text.Contains(".") && double.TryParse(tb.Text, out temp))
                            {
                                tb.Text = temp.ToString("F0");
                                tb.SelectionStart = tb.Text.Length;
                                return;
                            }

                           
                            config.Scale = scale;
                            if (index == 1)
                            {
                                config.Price = profitLossGraphic.BasePrice + scale * step;
                            }
                            else
                            {
                                config.Price = profitLossGraphic.BasePrice - scale * step;
                            }
                        }
                    }
                    else
                    {
                        // Other graphics keep the typed value only as the scale, with no derived
                        // price.
                        config.Scale = scale;
                    }                   
                    RefreshGraphics();
                }
            }            
        }
              
        /// <summary>
        /// 背景色、透明度的事件处理函数
        /// </summary>
        void BackgroundColorBtn_BrushKeyChangedEvent(MosaicColorAndOpacityButton backgourndBtn,
                                                    string backgroundBrushKey)
        {
            // The Tag of each line color button holds the line index, matching the Tag of its
            // checkbox and text box.
            int index;
            if (_currentGraph != null && int.TryParse(backgourndBtn.Tag.ToString(), out index)) 
            {
                _currentGraph.GetLineConfig(index).Brushkey = backgroundBrushKey;
                RefreshGraphics();
            }
        }

        void BackgroundColorBtn_OpacityChangedEvent(MosaicColorAndOpacityButton backgroundOpacityBtn, double backgroundBrushOpacity)
        {
            int index;
            if (_currentGraph != null && int.TryParse(backgroundOpacityBtn.Tag.ToString(), out index))
            {
                _currentGraph.GetLineConfig(index).Opacity = backgroundBrushOpacity;
                RefreshGraphics();
            }
        }
     
        #endregion

        #region 价格单位
        /// <summary>
        /// Switches a profit/loss graphic back to points: it clears the edit flag and shows each
        /// stored Scale as a whole number. Both unit combos are then set to the same index, so the
        /// two lines always share one unit.
        /// </summary>
        private void ComboBoxItem1_Selected(object sender, RoutedEventArgs e)
        {
            if (this._currentGraph != null && this._cbbEnable)
            {

                Line1Tb.IsEnabled = true;
                Line2Tb.IsEnabled = true;

                // Cleared so that the text writes below are ignored by LineTb_TextChanged, and so
                // that setting SelectedIndex does not run this handler again.
                this._cbbEnable = false;
                GraphicsProfitLossbase profitLossGraphic = this._currentGraph as GraphicsProfitLossbase;
                if (profitLossGraphic != null)
                {
                    this._perctengTBTextChanged = false;
                    profitLossGraphic.IsPercentageMode = false;

                    List<LinePropertyConfig> configs = this._currentGraph.LineConfigs.OrderBy(x => x.Index).ToList();
                    this.Line1Tb.Text = configs[0].Scale.ToString("F0");

                    this.Line2Tb.Text = configs[1].Scale.ToString("F0");
                }  
                this.PriceType1Cbb.SelectedIndex = 0;
                this.PriceType2Cbb.SelectedIndex = 0;
                this._cbbEnable = true;   

            }             
        }

        /// <summary>
        /// Switches to percentage mode and shows each line as |Scale * step / BasePrice * 100| with
        /// two decimals. Example: scale 4, step 0.5 and BasePrice 100 give "2.00".
        /// </summary>
        private void ComboBoxItem2_Selected(object sender, RoutedEventArgs e)
        {
            if (this._currentGraph != null && this._cbbEnable)
            {                
                this._cbbEnable = false;

                GraphicsProfitLossbase profitLossGraphic = this._currentGraph as GraphicsProfitLossbase;
                if (profitLossGraphic != null)
                {
                    profitLossGraphic.IsPercentageMode = true;
                    const string format = "F2";

                    // With a BasePrice of 0 no percentage can be formed, so both boxes are emptied
                    // and disabled until a base price exists.
                    if (profitLossGraphic.BasePrice == 0)
                    {
                        this.Line1Tb.Text = string.Empty;
                        this.Line2Tb.Text = string.Empty;

                        this.Line1Tb.IsEnabled = false;
                        this.Line2Tb.IsEnabled = false;

                    } 
                    else
                    {

                        this.Line1Tb.IsEnabled = true;
                        this.Line2Tb.IsEnabled = true;

                        double step = DrawlineManager.GetInstance().GetPriceStep(this._currentGraph.ChartFunction.CurrentSecurity);
                        List<LinePropertyConfig> configs = this._currentGraph.LineConfigs.OrderBy(x => x.Index).ToList();

                        this.Line1Tb.Text = Math.Abs(configs[0].Scale * step / profitLossGraphic.BasePrice * 100).ToString(format);


                        this.Line2Tb.Text = Math.Abs(configs[1].Scale * step / profitLossGraphic.BasePrice * 100).ToString(format);
                    }

                }
                this.PriceType1Cbb.SelectedIndex = 1;
                this.PriceType2Cbb.SelectedIndex = 1;

                this._cbbEnable = true;
            }
        }

        /// <summary>
        /// Commits an edited percentage once its box loses focus; in points mode, edits were
        /// already applied while typing.
        /// </summary>
        private void LineTb_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this._cbbEnable)
            {
                GraphicsProfitLossbase profitLossGraphic = this._currentGraph as GraphicsProfitLossbase;
                if (profitLossGraphic != null)
                {
                    if (profitLossGraphic.IsPercentageMode)
                    {
                        double step = DrawlineManager.GetInstance().GetPriceStep(this._currentGraph.ChartFunction.CurrentSecurity);

                        this.UpdatePercentScale(profitLossGraphic, sender as TextBox, step);
                        this.RefreshGraphics();
                    }
                }
            }
        }
        #endregion

       
        /// <summary>
        /// 刷新画线指标
        /// </summary>
        private void RefreshGraphics()
        {
            // Callers check _currentGraph for null before calling this.
            _currentGraph.ChartFunction.RefreshDrawing();
        }

        /// <summary>
        /// 设置UI线条属性
        /// </summary>
        public void SetProperties(GraphicsMultiScaleLinesBase graphic)
        {
            // Nulled first so that the text, check and brush changes below, which raise change
            // events, leave the incoming graphic untouched. It is assigned only at the end.
            this._currentGraph = null;        

            // Lines are matched to the controls by ascending Index: the first config drives the
            // Line1 controls and the second drives Line2, so at least two configs are expected.
            List<LinePropertyConfig> configs = graphic.LineConfigs.OrderBy(x => x.Index).ToList();
            if (graphic is GraphicsProfitLossbase)
            {
                this.LineTypeCtl.Visibility = Visibility.Visible;
                this._allowNegativeValue = false;
                this.PriceType1Cbb.Visibility = Visibility.Visible;
                this.PriceType2Cbb.Visibility = Visibility.Visible;
                this.Line1Tb.Width = 88;
                this.Line2Tb.Width = 88;

                GraphicsProfitLossbase profitLossGraphic = graphic as GraphicsProfitLossbase;
                if (profitLossGraphic.IsPercentageMode)
                {
                    SetPercentProfitLossConfig(profitLossGraphic, configs);
                }
                else
                {

                    this.Line1Tb.IsEnabled = true;
                    this.Line2Tb.IsEnabled = true;


                    // Points mode shows the stored scale as a whole step count.
                    this.Line1Tb.Text = configs[0].Scale.ToString("F0");
                    this.Line2Tb.Text = configs[1].Scale.ToString("F0");

                    this.PriceType1Cbb.SelectedIndex = 0;
                    this.PriceType2Cbb.SelectedIndex = 0;
                }                
                // Set only after the boxes are filled, so that the text writes above were ignored
                // by LineTb_TextChanged.
                this._cbbEnable = true;  
            }
            else
            {
                // Other graphics hide the line type and unit controls, allow negative values and
                // show the scale with three decimals in wider boxes.
                this.LineTypeCtl.Visibility = Visibility.Collapsed;
                this._allowNegativeValue = true;
                this.PriceType1Cbb.Visibility = Visibility.Collapsed;
                this.PriceType2Cbb.Visibility = Visibility.Collapsed;
                this.Line1Tb.Text = configs[0].Scale.ToString("F3");
                this.Line2Tb.Text = configs[1].Scale.ToString("F3");
                this.Line1Tb.Width = 118;
                this.Line2Tb.Width = 118;

            }

            this.Line1ColorBtn.BrushKey = configs[0].Brushkey;
            this.Line2ColorBtn.BrushKey = configs[1].Brushkey;
            this.Line1ColorBtn.ColorOpacity = configs[0].Opacity;
            this.Line2ColorBtn.ColorOpacity = configs[1].Opacity;

            this.Line1Cb.IsChecked = configs[0].IsChecked;
            this.Line2Cb.IsChecked = configs[1].IsChecked;
            
            this.Line1Cb.Content = configs[0].Content;

            this.Line2Cb.Content = configs[1].Content;
          

            // These setters also run while _currentGraph is still null, so any change event they
            // raise is ignored by the handlers.
            LineBrushKey = graphic.LineBrushKey;
            
            LineBrushOpacity = graphic.LineOpacity;
           
            DrawLineThickness = (int)graphic.LineThickness;
           
            LineDashType = graphic.DashLineType;

            _currentGraph = graphic;
        }

        /// <summary>
        /// 更新百分比控制线文本框
        /// </summary>
        public void UpdatePercentText()
        {
            // Recomputes both percentage boxes from their current text. It acts only in percentage
            // mode after a load, and only when a box edit was flagged.
            GraphicsProfitLossbase profitLossGraphic = this._currentGraph as GraphicsProfitLossbase;
            if (profitLossGraphic != null)
            {
                if (profitLossGraphic.IsPercentageMode && this._cbbEnable)
                {
                    double step = DrawlineManager.GetInstance().GetPriceStep(profitLossGraphic.ChartFunction.CurrentSecurity);
                    this.UpdatePercentScale(profitLossGraphic, this.Line1Tb, step);
                    this.UpdatePercentScale(profitLossGraphic, this.Line2Tb, step);

                }
                
            }
        }

        /// <summary>
        /// In percentage mode, rebuilds both percentage texts from the stored scales; in points
        /// mode, it only re-enables the boxes.
        /// </summary>
        public void UpdateProfotLossPercentConfig()
        {
            GraphicsProfitLossbase profitLossGraphic = this._currentGraph as GraphicsProfitLossbase;
            if (profitLossGraphic != null)
            {
                if (profitLossGraphic.IsPercentageMode)
                {
                    List<LinePropertyConfig> configs = profitLossGraphic.LineConfigs.OrderBy(x => x.Index).ToList();
                    
                    this.SetPercentProfitLossConfig(profitLossGraphic, configs);
                }
                else
                {
                    this.Line1Tb.IsEnabled = true;
                    this.Line2Tb.IsEnabled = true;
                }
            }
        }

        private void UpdatePercentScale(GraphicsProfitLossbase profitLossGraphic, TextBox tb, double priceStep)
        {
            if (!this._perctengTBTextChanged)
            {
                return;
            }

            int index;
            double indicatorScale;
            if (int.TryParse(tb.Tag.ToString(), out index) && double.TryParse(tb.Text, out indicatorScale))
            {
                LinePropertyConfig config = profitLossGraphic.GetLineConfig(index);
                double tempPriceOffect;
                if (config != null)
                {
                    GraphicsMultiScaleLinesBase lineGraphic = profitLossGraphic;
                   
                    tempPriceOffect = Math.Abs(profitLossGraphic.BasePrice * indicatorScale) / 100;
                    if (tempPriceOffect % priceStep != 0)
                    {
                        int stepCount = (int)(tempPriceOffect / priceStep);
                        tempPriceOffect = priceStep * stepCount;
                    } 

                    if (index == 1)
                    {
                        config.Price = profitLossGraphic.BasePrice + tempPriceOffect;
                    }
                    else
                    {
                        config.Price = profitLossGraphic.BasePrice - tempPriceOffect;
                    }
                    config.Scale = tempPriceOffect / priceStep;
                    // Nulled while the rounded percentage is written back, so LineTb_TextChanged
                    // returns at its first check and does not flag the box again.
                    this._currentGraph = null;
                    tb.Text = (tempPriceOffect / profitLossGraphic.BasePrice * 100).ToString("F2");
                    this._currentGraph = lineGraphic;
                }
               
            }
        }

        /// <summary>
        /// Fills both boxes with percentages derived from the stored scales; with a BasePrice of 0
        /// they are emptied and disabled. The saved graphic is restored afterwards, so when
        /// SetProperties calls this it stays null until SetProperties assigns it.
        /// </summary>
        private void SetPercentProfitLossConfig(GraphicsProfitLossbase profitLossGraphic, List<LinePropertyConfig> configs)
        {
            //防止text改变的过程将值计算覆盖            
            GraphicsMultiScaleLinesBase tempCurGraph = this._currentGraph;

            string scale1 = string.Empty;
            string scale2 = string.Empty;


            if (profitLossGraphic.BasePrice == 0)
            {
                this.Line1Tb.IsEnabled = false;
                this.Line2Tb.IsEnabled = false;
                
            } 
            else
            {

                this.Line1Tb.IsEnabled = true;
                this.Line2Tb.IsEnabled = true;

                double step = DrawlineManager.GetInstance().GetPriceStep(profitLossGraphic.ChartFunction.CurrentSecurity);

                scale1 = Math.Abs(configs[0].Scale * step / profitLossGraphic.BasePrice * 100).ToString("F2");

                scale2 = Math.Abs(configs[1].Scale * step / profitLossGraphic.BasePrice * 100).ToString("F2");
            }

            if (this._currentGraph != null)
            {
                this._currentGraph = null;
            }


            this.Line1Tb.Text = scale1;
            this.Line2Tb.Text = scale2;

            this.PriceType1Cbb.SelectedIndex = 1;
            this.PriceType2Cbb.SelectedIndex = 1;

            this._currentGraph = tempCurGraph;
        }
    }
}
