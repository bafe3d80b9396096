/*
 * Builds the follow-pricing settings page for one product class. It has a numeric spin box for the
 * trigger seconds, a combo for the follow-price mode, a combo for the stop step, and a block of
 * explanatory text. The constructor creates the controls. InitiComboBox then loads the current
 * values and wires the editing events, and InitGrid lays everything out in four rows. The seconds
 * value is read and written through ConfigAccessor trade settings. The two combos are bound by
 * SettingHelpers.CreateSettingComboBox and re-synced from SettingManager in Refresh. Every
 * settings read and write is keyed by the Product field.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Privotec.UI;
using Privotec.UI.Controls;
using static Jalsavan.Sdk.AppService;

namespace Flight.Product
{
    internal class FollowPriceSettingWidget : Controls.Widget, ISettingPage
    {
        private Grid gridMain;
        private DockPanel panelTop;
        private TextBlock txtTopLeft;
        private FlightNumberTextBoxSpin txtFollowTriggerSecond;
        private TextBlock txtTopRight;
        private DockPanel panelMiddle;
        private TextBlock txtMiddle;
        private ComboBox comboMiddle;
        private DockPanel panelBottom;
        private TextBlock txtBottomLeft;
        private ComboBox comboBottom;
        private TextBlock txtBottomRight;
        private TextBlock txtIntro;
        /// <summary>
        /// Selects which product class's copy of each setting is read and written; the constructor
        /// overwrites this Stock default before any setting is loaded.
        /// </summary>
        public ProductClass Product = ProductClass.Stock;

        public FollowPriceSettingWidget(ProductClass productClass)
        {
            gridMain = 
                new Grid
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(24, 24, 0, 0)
                };

            panelTop =
                new DockPanel
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    LastChildFill = false,
                };

            txtTopLeft =
                new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    MinHeight = 20,
                    MinWidth = 100,
                    Margin = new Thickness(0,0,6,0)
                };

            txtFollowTriggerSecond =
                new FlightNumberTextBoxSpin(1000, 0, true)
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    Height = 24,
                    Width = 50,
                    Margin = new Thickness(0,0,2,0)
                };

            txtTopRight =
                new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    MinHeight = 20,
                    MinWidth = 90,
                    Margin = new Thickness(6,0,0,0)
                };

            panelMiddle =
                new DockPanel
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Margin = new Thickness(0, 16, 0, 16),
                };

            txtMiddle =
                new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    MinHeight = 20,
                    MinWidth = 60,
                };

            comboMiddle =
                new ComboBox
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    MinHeight = 24,
                    Width = 160
                };

            panelBottom =
                new DockPanel
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Stretch,
                };

            txtBottomLeft =
                new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    MinHeight = 20,
                    MinWidth = 60,
                };

            comboBottom =
                new ComboBox
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    MinHeight = 24,
                    Width = 160
                };

            txtBottomRight =
                new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    MinHeight = 20,
                    MinWidth = 80,
                    Margin = new Thickness(6, 0, 0, 0)
                };

            txtIntro =
                new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    TextWrapping = TextWrapping.WrapWithOverflow,
                    Width = 430,
                };

            // Product must be assigned before InitiComboBox runs, because every settings read and
            // both combo bindings made there are keyed by it.
            this.Product = productClass;
            Resources = Application.Current.Resources;
            // InitiComboBox runs before InitGrid because it assigns comboMiddle and comboBottom
            // from the return value of CreateSettingComboBox, and InitGrid must add those final
            // instances to the panels.
            InitiComboBox();
            InitGrid();
            Content = gridMain;
        }

        private void InitGrid()
        {
            this.SetFontSizeKey(FontKeys.Small);
            this.SetBackgroundKey(BrushKeys.F1);

            // Four auto-height rows, one each for the trigger row, the price row, the stop row and
            // the explanation text added at the end of this method.
            gridMain.AddRows(GridLength.Auto,
                GridLength.Auto,
                GridLength.Auto,
                GridLength.Auto);

            txtTopLeft.Text = "自动连续追价触发条件";
            txtTopRight.Text = "秒没成交";
            txtTopLeft.SetForegroundKey(BrushKeys.DataUnchanged);
            txtTopRight.SetForegroundKey(BrushKeys.DataUnchanged);
            panelTop.AddChildFLight(txtTopLeft);
            panelTop.AddChildFLight(txtFollowTriggerSecond);
            panelTop.AddChildFLight(txtTopRight);
            gridMain.AddChildFLight(panelTop, 0, 0);

            txtMiddle.Text = "追价价格";
            txtMiddle.SetForegroundKey(BrushKeys.DataUnchanged);
            comboMiddle.SetBackgroundKey (BrushKeys.F1);
            panelMiddle.AddChildFLight(txtMiddle);
            panelMiddle.AddChildFLight(comboMiddle);
            gridMain.AddChildFLight(panelMiddle, 0, 1);


            txtBottomLeft.Text = "追价终止";
            txtBottomLeft.SetForegroundKey(BrushKeys.DataUnchanged);
            txtBottomRight.Text = "报价价位";
            txtBottomRight.SetForegroundKey(BrushKeys.DataUnchanged);
            comboBottom.SetBackgroundKey (BrushKeys.F1);
            panelBottom.AddChildFLight(txtBottomLeft);
            panelBottom.AddChildFLight(comboBottom);
            panelBottom.AddChildFLight(txtBottomRight);
            gridMain.AddChildFLight(panelBottom, 0, 2);

            // The explanation is built from runs separated by LineBreak inlines so each numbered
            // point starts on its own line; the fixed Width of 430 with WrapWithOverflow makes
            // long points wrap inside that width.
            txtIntro.Inlines.Add(new Run { Text = "设置说明：" });
            txtIntro.Inlines.Add(new LineBreak());
            txtIntro.Inlines.Add(new Run { Text = "1.追价，是指在单子没有及时成交的情况下，撤掉委托，以有利于成交的价格为委托价，重新发出委托；" });
            txtIntro.Inlines.Add(new LineBreak());
            txtIntro.Inlines.Add(new Run { Text = "2.追价价格设置为“阶梯追价”时，在对价基础上，第一次超1个，第二次超2个，以后每次都超3个价位；" });
            txtIntro.Inlines.Add(new LineBreak());
            txtIntro.Inlines.Add(new Run { Text = "3.追价终止中的数字表示追价下单价格偏离首次下单价格超过多少个价位即停止追价（追价价格为市价时不接受此项控制）" });
            txtIntro.Margin = new Thickness(0, 20, 0, 0);
            txtIntro.SetFontSizeKey(FontKeys.Smaller);
            txtIntro.SetForegroundKey(BrushKeys.C6);
            gridMain.AddChildFLight(txtIntro, 0, 3);
        }

        private void InitiComboBox()
        {
            #region 追价条件触发

            this.txtFollowTriggerSecond.IsShowPopup = false;

            // The trigger delay is stored as an int per product and shown as text in the spin box.
            string strFollowTriggerSecond = ConfigAccessor.GetTradeSettingProperty<int>(s => s.FollowPriceTriggeringConditions, Product).ToString();
            string followPriceSecond = string.IsNullOrEmpty(strFollowTriggerSecond) ? 3.ToString() : strFollowTriggerSecond;
            this.txtFollowTriggerSecond.Text = followPriceSecond;

            // Edits flow back two ways: ValueChanged saves each new number at once through
            // NumberChangeHandle, and losing keyboard focus replaces an invalid entry with 1.
            this.txtFollowTriggerSecond.ValueChanged += NumberChangeHandle;
            this.txtFollowTriggerSecond.LostKeyboardFocus += OnFollowTriggerSecondsLostKeyBoardFocus;
            this.txtFollowTriggerSecond.SetValidateRule(TextBoxContentValidateHelper.GetNotNullableIntValidateRule("追价条件"), true);

            #endregion

            #region 追价价格
            // The price mode offers two choices; CreateSettingComboBox ties them to the
            // FollowingPrice setting key for this product and returns the combo that is kept in
            // comboMiddle.
            var comboboxDataSource1 = new List<string> { "阶梯追价", "市价" };
            comboMiddle =
                Sdk.SettingHelpers.CreateSettingComboBox(comboMiddle,
                comboboxDataSource1,
                SettingPageKeys.FollowingPrice,
                "追价_追价价格",
                true,
                Product);
            #endregion

            #region 追价终止
            // The stop list holds 11 entries: the no-stop option first, then the numbers 1 to 10
            // as strings (i runs 1..10 because the bound is i < 11). These strings are what
            // RefreshCombox later matches stored values against.
            var comboboxDataSource2 = new List<string> { "不终止" };
            for (int i = 1; i < 11; i++)
            {
                comboboxDataSource2.Add(i.ToString());
            }

            comboBottom =
                Sdk.SettingHelpers.CreateSettingComboBox(comboBottom,
                comboboxDataSource2,
                SettingPageKeys.StopFollowPriceStep,
                "追价_追价终止",
                true,
                Product);
            #endregion

        }

        /// <summary>
        /// Re-syncs a combo with its stored setting: the key is kept in Tag, the stored string is
        /// looked up for this product, and the item with that value is selected. An empty value
        /// falls back to index 0, the first option; for example, the stop combo then shows the
        /// no-stop entry.
        /// </summary>
        private void RefreshCombox(string key, ComboBox comboBox)
        {
            comboBox.Tag = key;
            string value = Sdk.SettingManager.Instance.GetValue(key, Product);

            if (!string.IsNullOrEmpty(value))
            {
                comboBox.SelectedItem = value;
            }
            else
            {
                comboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Saves the spin box's new value for this product, but only while its text is non-empty,
        /// so clearing the box does not overwrite the stored delay.
        /// </summary>
        private void NumberChangeHandle(int iText)
        {
            if (!string.IsNullOrEmpty(this.txtFollowTriggerSecond.Text))
            {
                ConfigAccessor.SetTradeSettingProperty(s => s.FollowPriceTriggeringConditions, iText, Product);
            }
        }

        /// <summary>
        /// Reloads all three controls from stored settings so the page reflects changes made
        /// elsewhere; it reads the same int setting as InitiComboBox and reuses RefreshCombox for
        /// both combos.
        /// </summary>
        public void Refresh()
        {
            string strFollowTriggerSecond = ConfigAccessor.GetTradeSettingProperty<int>(s => s.FollowPriceTriggeringConditions, Product).ToString();
            string followPriceSecond = string.IsNullOrEmpty(strFollowTriggerSecond) ? 3.ToString() : strFollowTriggerSecond;
            this.txtFollowTriggerSecond.Text = followPriceSecond;

            RefreshCombox(SettingPageKeys.FollowingPrice, comboMiddle);

            RefreshCombox(SettingPageKeys.StopFollowPriceStep, comboBottom);
        }

        private void OnFollowTriggerSecondsLostKeyBoardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Only acts when the sender is a TextBox; any other sender is ignored.
            if (!(sender is TextBox textBox))
            {
                return;
            }

            // Any text that is not an int, or is zero or negative, is replaced by 1: empty, "abc",
            // "0" or "-5" all become "1", while "7" is left as typed.
            if (!Int32.TryParse(textBox.Text, out int sec) || sec <= 0)
            {
                textBox.Text = "1";
            }
        }
    }
}
