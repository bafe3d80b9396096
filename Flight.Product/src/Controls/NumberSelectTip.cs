/*
 * Builds a picker with two rows of clickable labels, quantities on top and percentages below,
 * drawn over a stretched border icon. Clicking a label hands its current text to NumberChanged.
 * Each time the control becomes visible (unless the app is embedding), RefreshControl rewrites the
 * label texts from settings for CurrentCode. Stock options read their own lot configuration, and
 * other codes read settings keyed by product class. Every label is bound to the two size
 * dependency properties, so setting either one resizes all buttons at once.
 */
using Flight.Base;
using Flight.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Flight.Product.Controls
{
    public class NumberSelectTip : UserControl
    {

        /// <summary>
        /// Default 24. Every label's Height is bound to this, so it overrides the 24 written in
        /// CreateItem.
        /// </summary>
        public static readonly DependencyProperty NumberSelectTipButtonHeightProperty =
           DependencyProperty.Register(nameof(NumberSelectTipButtonHeight), typeof(double), typeof(NumberSelectTip), new PropertyMetadata(24.0));

        public double NumberSelectTipButtonHeight
        {
            set { SetValue(NumberSelectTipButtonHeightProperty, value); }
            get { return (double)GetValue(NumberSelectTipButtonHeightProperty); }
        }

        /// <summary>
        /// Default 35. It is bound to every label's Width in the same way as the height.
        /// </summary>
        public static readonly DependencyProperty NumberSelectTipButtonWidthProperty =
           DependencyProperty.Register(nameof(NumberSelectTipButtonWidth), typeof(double), typeof(NumberSelectTip), new PropertyMetadata(35.0));

        public double NumberSelectTipButtonWidth
        {
            set { SetValue(NumberSelectTipButtonWidthProperty, value); }
            get { return (double)GetValue(NumberSelectTipButtonWidthProperty); }
        }


        public delegate void NumberSelectedChangedHandler(string number);
        /// <summary>
        /// A public delegate field rather than an event. It receives the clicked label's text, for
        /// example "20" or "50%".
        /// </summary>
        public NumberSelectedChangedHandler NumberChanged;
        /// <summary>
        /// Quantity row in display order. RefreshControl writes entry i of the configured multiples
        /// into label i.
        /// </summary>
        List<Label> listLabelNumber = new List<Label>();
        List<Label> listLabelPercent = new List<Label>();

        public Code_F CurrentCode { get; set; } = Code_F.BadValue;
        StackPanel panelPercent;
        PrivotecIconConst _privotecIconConst;

        /// <summary>
        /// Holds all eight labels from both rows, so the style setters reach every button.
        /// </summary>
        List<Label> _numButtons = new List<Label>();

        bool _onlyShowNumPopup = false;
        public bool OnlyShowNumPopup
        {
            get { return _onlyShowNumPopup; }
            // Hides or shows the percent row, and sets Height to 42 whichever value is given.
            set
            {
                panelPercent.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                _onlyShowNumPopup = value;
                Height = 42;

            }
        }

        const int _singleHeight = 42;

        bool _isShowPath = false;
        public bool IsShowPath
        {
            get { return _isShowPath; }
            set
            {
                _privotecIconConst.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                _isShowPath = value;
            }
        }

        public NumberSelectTip()
        {
            _privotecIconConst = new PrivotecIconConst("DrawingGroup.TradingLayoutBorder")
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Stretch = Stretch.Fill,
                SizePattern = IconSizePattern.S12
            };
            StackPanel middle = new StackPanel() { Margin = new Thickness(0, 12, 0, 5), VerticalAlignment = VerticalAlignment.Center };
            StackPanel panelNumber = new StackPanel() { Orientation = Orientation.Horizontal };
            panelPercent = new StackPanel() { Orientation = Orientation.Horizontal };
            middle.Children.Add(panelNumber);
            middle.Children.Add(panelPercent);
            // Initial texts, replaced by RefreshControl once settings for a valid code are found.
            // The last label of each row also gets a right margin.
            var numberArry = new string[] { "1", "2", "3", "10" };
            for (int i = 0; i < numberArry.Length; i++)
            {
                var label = CreateItem(numberArry[i], i == numberArry.Length - 1);
                listLabelNumber.Add(label);
                _numButtons.Add(label);
                panelNumber.Children.Add(label);
            }
            var percentArry = new string[] { "30%", "50%", "80%", "100%" };
            for (int i = 0; i < numberArry.Length; i++)
            {
                var label = CreateItem(percentArry[i], i == percentArry.Length - 1);
                listLabelPercent.Add(label);
                _numButtons.Add(label);
                panelPercent.Children.Add(label);
            }
            Grid parentGrid = new Grid();
            // The border is added before the panel, so the labels draw on top of it.
            parentGrid.Children.Add(_privotecIconConst);
            parentGrid.Children.Add(middle);
            Content = parentGrid;

            IsVisibleChanged += NumberSelectTip_IsVisibleChanged;

        }

        /// <summary>
        /// Restyles both rows with the given margin, the C2 foreground, normal weight and size 10.
        /// </summary>
        public void SetIndependentButtonType(Thickness thickness)
        {
            _numButtons?.ForEach(o =>
            {
                o.Margin = thickness;
                o.SetForegroundKey(BrushKeys.C2);
                o.FontWeight = FontWeights.Normal;
                o.FontSize = 10;
            });
        }

        public void SetButtonBackgroundKey(string backgroundKey)
        {
            _numButtons?.ForEach(o =>
            {
                o.SetBackgroundKey(backgroundKey);
            });
        }

        /// <summary>
        /// The Width and Height literals here are superseded by the bindings below. Hovering swaps
        /// background and border to T1, and leaving restores F2 and L1, so after a hover the border
        /// becomes L1 instead of the initial F3.
        /// </summary>
        Label CreateItem(string num, bool isLast)
        {
            Label label = new Label()
            {
                FontSize = 12,
                Content = num.ToString(),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(6, 3, 0, 0),
                BorderThickness = new Thickness(1),
                Width = 35,
                Height = 24,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
            };

            if (isLast)
            {
                label.Margin = new Thickness(6, 3, 6, 0);
            }

            label.SetBinding(WidthProperty, new Binding() { Source = this, Path = new PropertyPath(NumberSelectTipButtonWidthProperty) });
            label.SetBinding(HeightProperty, new Binding() { Source = this, Path = new PropertyPath(NumberSelectTipButtonHeightProperty) });
            label.SetResourceReference(Control.BorderBrushProperty, BrushKeys.F3);
            label.SetForegroundKey(BrushKeys.C1);
            label.FontWeight = FontWeights.Bold;

            label.SetResourceReference(Control.BackgroundProperty, BrushKeys.F2);
            label.MouseEnter += MouseEnterHandle;
            label.MouseLeave += MouseLeaveHandle;
            label.MouseDown += MouseDownHandle;

            return label;
        }
        private void NumberSelectTip_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (AppManager.GetInstance().IsEmbeding)
            {
                return;
            }
            // Refreshes only when the control becomes visible. Hiding does no work.
            if (!this.IsVisible)
            {
                //优化滚动下拉通花时间
                return;
            }
            RefreshControl();
        }

        /// <summary>
        /// For a null or bad code, or a variety missing from VarietyInfos, it returns early and the
        /// labels keep their previous texts.
        /// </summary>
        public void RefreshControl()
        {
            // 刷新设置项 比例是设置项，原先写死的无法获取
            // 存在手数和比例同时设定
            var thecode = CurrentCode;
            if (thecode == null || thecode.IsBad)
            {
                return;
            }
            var varietyCode = thecode.GetVarietyCode();
            if (!VarietyManager.VarietyInfos.ContainsKey(varietyCode))
            {
                return;
            }

            ProductClass productClass = CurrentCode.IsBad ? ProductClass.Spot : CurrentCode.ProductClass;
            string[] percentStrArr;
            string[] multipleStrArr;
            // Both settings are '|'-separated lists. Entry i of the multiples feeds quantity label
            // i, and entry i of the percents feeds percent label i.
            if (thecode.IsStockOption())
            {
                percentStrArr = StockOptionSettingManager.StockOptionConfig.StockOptionDefaultLotsSettingConfig.LotsPercent.Split('|');
                multipleStrArr = StockOptionSettingManager.StockOptionConfig.StockOptionDefaultLotsSettingConfig.LotsMultiple.Split('|');
            }
            else
            {
                percentStrArr = SettingManager.Instance.GetValue(ConfigureKeys.GetLotsPercent(productClass), productClass).Split('|');
                multipleStrArr = SettingManager.Instance.GetValue(ConfigureKeys.GetLotsMultiple(productClass), productClass).Split('|');
            }
            // 1、2、3、10 倍
            for (int i = 0; i < multipleStrArr.Length; i++)
            {
                var multipleStr = multipleStrArr[i];
                var multiple = 0;
                // Blank or non-integer entries are skipped, and that label keeps its old text.
                if (string.IsNullOrWhiteSpace(multipleStr) || !int.TryParse(multipleStr, out multiple))
                {
                    continue;
                }
                var res = multipleStr;
                var unitLotsStr = string.Empty;
                if (thecode.IsStockOption())
                {
                    unitLotsStr = StockOptionSettingManager.GetLotsByVariety(varietyCode);
                }
                else
                {
                    unitLotsStr = SettingManager.Instance.GetLotsByVariety(varietyCode, thecode.ProductClass);
                }
                // Example: unit lots "5" and multiple "2" show "10". A unit of 0, or a unit that
                // is not a number, shows the raw multiple.
                if (int.TryParse(unitLotsStr, out var unitLots))
                {
                    res = unitLots == 0 ? multipleStr : (multiple * unitLots).ToString();
                }

                listLabelNumber[i].Content = res;
            }

            for (int i = 0; i < percentStrArr.Length; i++)
            {
                var percentStrArrStr = percentStrArr[i];
                if (string.IsNullOrWhiteSpace(percentStrArrStr))
                {
                    continue;
                }
                // Entries are read without the sign, so an entry "50" shows as "50%".
                listLabelPercent[i].Content = $"{percentStrArrStr}%";
            }
        }

        /// <summary>
        /// Percent labels include the % sign, so subscribers receive values such as "80%" and must
        /// tell quantities from percentages themselves.
        /// </summary>
        private void MouseDownHandle(object obj, EventArgs e)
        {
            Label label = obj as Label;
            NumberChanged?.Invoke(label.Content as string);
        }
        /// <summary>
        /// Hover highlight: both background and border switch to the T1 resource.
        /// </summary>
        private void MouseEnterHandle(object obj, EventArgs e)
        {
            (obj as Label).SetResourceReference(BackgroundProperty, BrushKeys.T1);
            (obj as Label).SetResourceReference(BorderBrushProperty, BrushKeys.T1);
        }

        /// <summary>
        /// Restores the F2 background and the L1 border.
        /// </summary>
        private void MouseLeaveHandle(object obj, EventArgs e)
        {
            (obj as Label).SetResourceReference(BackgroundProperty, BrushKeys.F2);
            (obj as Label).SetResourceReference(BorderBrushProperty, BrushKeys.L1);
        }

    }

}
