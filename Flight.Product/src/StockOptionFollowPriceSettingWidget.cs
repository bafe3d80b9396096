/*
 * Builds a settings page for automatic order price chasing on stock options. It has a seconds box
 * for the trigger, a combo for the chase price, a combo for the stop distance and an explanatory
 * text below them. The constructor first loads the current values from
 * StockOptionSettingManager.StockOptionConfig into the controls and attaches their handlers, and
 * only then lays the controls out. Each edit is written back immediately as a string through
 * ConfigAccessor.SetProperty. Refresh reloads all three controls from the same config when
 * settings change elsewhere.
 */
using Flight.Base;
using Flight.Sdk;
using Flight.Sdk.Business;
using Flight.Product.Controls;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using static Jalsavan.Sdk.AppService;

namespace Flight.Product
{
    /// <summary>
    /// Refresh, required by ISettingPage, lets the settings host push changed config into the
    /// controls. The widget keeps no copy of the values beyond what its controls show.
    /// </summary>
    internal class StockOptionFollowPriceSettingWidget : Widget, ISettingPage
    {
        /// <summary>
        /// Root layout: three setting lines and the intro text, each in its own auto-height row.
        /// </summary>
        private Grid gridMain = new Grid()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(24, 24, 0, 0),
        };

        /// <summary>
        /// LastChildFill is false so the trailing unit label keeps its natural width instead of
        /// stretching across the row.
        /// </summary>
        private DockPanel panelTop = new DockPanel()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Stretch,
            LastChildFill = false,
        };
        private TextBlock txtTopLeft = new TextBlock()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
            MinHeight = 20,
            MinWidth = 100,
            Margin = new Thickness(0, 0, 6, 0),
        };

        /// <summary>
        /// Holds the trigger seconds. It is filled and validated in InitiComboBox, and repaired
        /// when it loses focus.
        /// </summary>
        private FlightNumberTextBoxSpin txtFollowTriggerSecond = new FlightNumberTextBoxSpin(1000, 0, true)
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,

            Height = 24,
            Width = 50,
            Margin = new Thickness(0, 0, 2, 0),
        };

        private TextBlock txtTopRight = new TextBlock()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
            MinHeight = 20,
            MinWidth = 90,
            Margin = new Thickness(6, 0, 0, 0),
        };

        private DockPanel panelMiddle = new DockPanel()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Stretch,
            Margin = new Thickness(0, 16, 0, 16)
        };
        private TextBlock txtMiddle = new TextBlock()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
            MinHeight = 20,
            MinWidth = 60,
        };

        private ComboBox comboMiddle = new ComboBox()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
            MinHeight = 24,
            Width = 160
        };

        private DockPanel panelBottom = new DockPanel()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Stretch,
        };
        private TextBlock txtBottomLeft = new TextBlock()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
            MinHeight = 20,
            MinWidth = 60,
        };
        private ComboBox comboBottom = new ComboBox()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
            MinHeight = 24,
            Width = 160
        };
        private TextBlock txtBottomRight = new TextBlock()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
            MinHeight = 20,
            MinWidth = 80,
            Margin = new Thickness(6, 0, 0, 0),
        };

        private TextBlock txtIntro = new TextBlock()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Stretch,
            TextWrapping = TextWrapping.WrapWithOverflow,
            Width = 430,
        };

        /// <summary>
        /// Order matters: controls get their values and handlers first, then InitGrid places them,
        /// and only then does the grid become the widget's content.
        /// </summary>
        public StockOptionFollowPriceSettingWidget()
        {
            // Resources is assigned before any control is styled, so the widget uses the
            // application dictionary from the start.
            this.Resources = Application.Current.Resources;
            // Both combo boxes are filled here, before InitGrid adds them to their panels.
            InitiComboBox();
            InitGrid();
            this.Content = gridMain;
        }

        //布局
        private void InitGrid()
        {
            this.SetFontSizeKey(FontKeys.Small);
            this.SetBackgroundKey(BrushKeys.F1);

            // Four auto rows size to their content: the trigger line, the chase price line, the
            // stop line and the intro text.
            gridMain.AddRows(
                GridLength.Auto,
                GridLength.Auto,
                GridLength.Auto,
                GridLength.Auto // 解说
                )
                ;

            txtTopLeft.Text = "自动连续追价触发条件";
            txtTopRight.Text = "秒没成交";

            txtTopLeft.SetForegroundKey(BrushKeys.DataUnchanged);
            txtTopRight.SetForegroundKey(BrushKeys.DataUnchanged);

            // Docking each child Left in turn lines up label, input and unit label from left to
            // right.
            panelTop.AddChildFLight(txtTopLeft, Dock.Left);
            panelTop.AddChildFLight(txtFollowTriggerSecond, Dock.Left);
            panelTop.AddChildFLight(txtTopRight, Dock.Left);
            gridMain.AddChildFLight(panelTop, 0, 0, 1, 1);

            txtMiddle.Text = "追价价格";
            txtMiddle.SetForegroundKey(BrushKeys.DataUnchanged);
            comboMiddle.SetBackgroundKey(BrushKeys.F1);

            panelMiddle.AddChildFLight(txtMiddle, Dock.Left);
            panelMiddle.AddChildFLight(comboMiddle, Dock.Left);
            gridMain.AddChildFLight(panelMiddle, 0, 1, 1, 1);

            txtBottomLeft.Text = "追价终止";
            txtBottomLeft.SetForegroundKey(BrushKeys.DataUnchanged);

            txtBottomRight.Text = "报价价位";
            txtBottomRight.SetForegroundKey(BrushKeys.DataUnchanged);

            comboBottom.SetBackgroundKey(BrushKeys.F1);

            panelBottom.AddChildFLight(txtBottomLeft, Dock.Left);
            panelBottom.AddChildFLight(comboBottom, Dock.Left);
            panelBottom.AddChildFLight(txtBottomRight, Dock.Left);
            gridMain.AddChildFLight(panelBottom, 0, 2, 1, 1);

            // Each point is a separate Run followed by a LineBreak, so each starts on its own
            // line. The fixed width with wrapping keeps long points inside 430 pixels.
            txtIntro.Inlines.Add(new Run() { Text = "设置说明：" });
            txtIntro.Inlines.Add(new LineBreak());
            txtIntro.Inlines.Add(new Run() { Text = "1.追价，是指在单子没有及时成交的情况下，撤掉委托，以有利于成交的价格为委托价，重新发出委托；" });
            txtIntro.Inlines.Add(new LineBreak());
            txtIntro.Inlines.Add(new Run() { Text = "2.追价价格设置为“阶梯追价”时，在对价基础上，第一次超1个，第二次超2个，以后每次都超3个价位；" });
            txtIntro.Inlines.Add(new LineBreak());
            txtIntro.Inlines.Add(new Run() { Text = "3.追价终止中的数字表示追价下单价格偏离首次下单价格超过多少个价位即停止追价（追价价格为市价时不接受此项控制）" });
            txtIntro.Margin = new Thickness(0, 20, 0, 0);

            txtIntro.SetFontSizeKey(FontKeys.Smaller);
            txtIntro.SetForegroundKey(BrushKeys.C6);
            gridMain.AddChildFLight(txtIntro, 0, 3, 1, 1);
        }


        private void InitiComboBox()
        {
            txtFollowTriggerSecond.IsShowPopup = false;
            string followTriggerCondition = StockOptionSettingManager.StockOptionConfig.StockOptionFollowPriceSetting.FollowPriceTriggeringConditions;
            // A null or empty stored value shows "3". Nothing is written back until the user edits
            // the box.
            string countInSettingTemp = string.IsNullOrEmpty(followTriggerCondition) ? 3.ToString() : followTriggerCondition;
            txtFollowTriggerSecond.Text = countInSettingTemp;
            // ValueChanged saves the text as it changes. LostKeyboardFocus corrects invalid input
            // when the user leaves the box.
            txtFollowTriggerSecond.ValueChanged += NumberChangeHandle;
            txtFollowTriggerSecond.LostKeyboardFocus += OnFollowTriggerSecondsLostKeyBoardFocus;
            // toTriggerEventOnly is passed as true to the not-null integer rule, labelled for the
            // trigger condition.
            txtFollowTriggerSecond.SetValidateRule(TextBoxContentValidateHelper.GetNotNullableIntValidateRule("追价条件"), toTriggerEventOnly: true);
            List<string> listFollowPriceContent = new List<string>() { "阶梯追价", "市价" };
            // CreateSettingComboBox returns the same instance it fills, so the field still refers
            // to the box that InitGrid later places.
            comboMiddle = CreateSettingComboBox(comboMiddle, listFollowPriceContent);
            // The stored value is selected before SelectionChanged is attached, so the initial
            // load does not write the setting back.
            comboMiddle.SelectedItem = StockOptionSettingManager.StockOptionConfig.StockOptionFollowPriceSetting.FollowingPrice;
            comboMiddle.SelectionChanged += ComboMiddle_SelectionChanged;
            List<string> listPriceStopContent = new List<string>() { "不终止" };
            // Adds "1" to "10" after the no-stop entry, giving 11 items. The selected text itself,
            // for example "4", is what gets stored.
            for (int i = 1; i < 11; i++)
            {
                listPriceStopContent.Add(i.ToString());
            }
            
            comboBottom = CreateSettingComboBox(comboBottom, listPriceStopContent);
            comboBottom.SelectedItem= StockOptionSettingManager.StockOptionConfig.StockOptionFollowPriceSetting.StopFollowPriceStep;
            comboBottom.SelectionChanged += ComboBottom_SelectionChanged;
        }

        private void ComboBottom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            // SelectedItem is null when Refresh sets a value that is not in the list, and then
            // nothing is stored. The stored value is always the display text, e.g. "3".
            if (combobox?.SelectedItem == null)
            {
                return;
            }
            // The stop step is saved as the item's text, not as a number or an index.
            ConfigAccessor.SetProperty<StockOptionConfig, string> (s => s.StockOptionFollowPriceSetting.StopFollowPriceStep, combobox.SelectedItem.ToString());
        }

        private void ComboMiddle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            if (combobox?.SelectedItem == null)
            {
                return;
            }
            // Saves the chosen chase price text. A null selection is skipped the same way as in
            // the stop-step handler.
            ConfigAccessor.SetProperty<StockOptionConfig, string>(s => s.StockOptionFollowPriceSetting.FollowingPrice, combobox.SelectedItem.ToString());
        }

        /// <summary>
        /// Appends items in list order with no de-duplication and returns the ComboBox it was
        /// given.
        /// </summary>
        private ComboBox CreateSettingComboBox(ComboBox comboBox, List<string> listContent)
        {
            foreach(var item in listContent)
            {
                comboBox.Items.Add(item);
            }
            return comboBox;
        }
        /// <summary>
        /// The int argument is not used. The raw Text is stored instead, and empty text is skipped
        /// so clearing the box does not erase the saved setting.
        /// </summary>
        private void NumberChangeHandle(int iText)
        {
            if( string.IsNullOrEmpty(txtFollowTriggerSecond.Text) )
            {
                return;
            }
            ConfigAccessor.SetProperty<StockOptionConfig, string>(s => s.StockOptionFollowPriceSetting.FollowPriceTriggeringConditions, txtFollowTriggerSecond.Text);
        }

        #region Settings发生变动后刷新数据

        /// <summary>
        /// The handlers are attached by now, so changing SelectedItem here raises SelectionChanged,
        /// which writes the value just read back to config.
        /// </summary>
        public void Refresh()
        {
            string followTriggerCondition = StockOptionSettingManager.StockOptionConfig.StockOptionFollowPriceSetting.FollowPriceTriggeringConditions;
            // Uses the same "3" default as the constructor when the stored value is empty.
            string countInSettingTemp = string.IsNullOrEmpty(followTriggerCondition) ? 3.ToString() : followTriggerCondition;
            txtFollowTriggerSecond.Text = countInSettingTemp;

            comboMiddle.SelectedItem = StockOptionSettingManager.StockOptionConfig.StockOptionFollowPriceSetting.FollowingPrice;
            comboBottom.SelectedItem = StockOptionSettingManager.StockOptionConfig.StockOptionFollowPriceSetting.StopFollowPriceStep;
        }
        #endregion

        
        /// <summary>
        /// Runs when focus leaves the trigger box. It returns without change if the sender is not a
        /// TextBox.
        /// </summary>
        private void OnFollowTriggerSecondsLostKeyBoardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if(tb is null)
            {
                return;
            }
            // Text that is not an integer, or is zero or negative, is replaced by "1". For
            // example, "abc" or "0" becomes "1", while "5" is left as it is.
            if( !int.TryParse(tb.Text, out int count) || count <= 0)
            {
                tb.Text = "1";
                return;
            }
        }
    }
}
