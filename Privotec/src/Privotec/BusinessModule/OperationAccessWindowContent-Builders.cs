/*
 * Builds the controls the access window hosts: a row for choosing a security and an amount
 * threshold, and a clickable list row for one code. BaseBuilder is a UserControl, and each
 * subclass lays out its own content and applies its state when Build is called. SuperTransBuilder
 * puts a security search box, a label, an amount combo box and a unit label in one left-docked
 * row, and the combo's selection events keep the chosen amount in a field. KeyboardElfItem shows
 * one CodeListItem as code, name and market columns, and a left mouse press on it raises
 * ClickHandler with a Security built from that item.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using Privotec.Core;
using Privotec.UI.Controls;
using Privotec.UI;
using System.Windows;
using static Privotec.UI.Theme;
using Privotec.CompositeControl;
using Privotec.Sdk;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// Base for content that OperationAccessWindowContent places in its query panel; because it is
    /// a UserControl, a builder can be docked into a DockPanel directly.
    /// </summary>
    public abstract class BaseBuilder : UserControl, IBuilder
    {
        public abstract void Build();
    }

    public class SuperTransBuilder : BaseBuilder
    {
        private SecuritySearch tb_security = new SecuritySearch() { Width = 123, VerticalContentAlignment = VerticalAlignment.Center, Height = 24 };
        private ComboBox tb_money;
        /// <summary>
        /// The starting 30 matches item 0. Item 0 is selected before the change handler is
        /// attached, so this field is not written during construction.
        /// </summary>
        private double money = 30d;

        /// <summary>
        /// Starts as Security.BadSecurity. The setter compares against this backing value, so
        /// assigning the same value twice does not touch the search box.
        /// </summary>
        private Security _security = Security.BadSecurity;
        /// <summary>
        /// Reads from the search box rather than from _security, so a security picked in the box
        /// shows here even though _security was not changed.
        /// </summary>
        public Security security {
            get { return tb_security.current_security; }
            set {
                if (_security == value)
                {
                    return;
                }
                _security = value;
                tb_security.current_security = value;
            }  
        }
        /// <summary>
        /// Replays the last value given to the setter into the search box, as if that result item
        /// had been clicked.
        /// </summary>
        public override void Build()
        {
            tb_security.on_result_item_click(_security);
        }
        public double Money
        {
            get
            {
                return money;
            }
        }

        /// <summary>
        /// The amount combo is built first because tb_money stays null until MakeMoneyCombo runs,
        /// and it is added to the panel below.
        /// </summary>
        public SuperTransBuilder()
        {

            MakeMoneyCombo();
            DockPanel dockClickPane1 = new DockPanel();
            dockClickPane1.HorizontalAlignment = HorizontalAlignment.Left;
            TextBlock txtControls = new TextBlock() { Text = "单笔金额大于", Margin = new Thickness(20d, 0d, 0d, 0d) };
            TextBlock txtControls1 = new TextBlock() { Margin = new Thickness(8, 0, 0, 0), Text = "万元" };
            // All four children dock Left in this order, so they read left to right: search box,
            // label, combo, unit label.
            dockClickPane1.AddChild(tb_security, Dock.Left);
            dockClickPane1.AddChild(txtControls, Dock.Left);
            dockClickPane1.AddChild(tb_money, Dock.Left);
            dockClickPane1.AddChild(txtControls1, Dock.Left);
            this.Content = dockClickPane1;
        }

        private void MakeMoneyCombo()
        {
            tb_money = new ComboBox() { Height = 25d, Width = 60d, Margin = new Thickness(8d, 0d, 0d, 0d) };
            tb_money.Items.Add(new ComboBoxItem() { Content = "30" });
            tb_money.Items.Add(new ComboBoxItem() { Content = "50" });
            tb_money.Items.Add(new ComboBoxItem() { Content = "80" });
            tb_money.Items.Add(new ComboBoxItem() { Content = "100" });
            tb_money.Items.Add(new ComboBoxItem() { Content = "150" });
            tb_money.Items.Add(new ComboBoxItem() { Content = "200" });
            tb_money.Items.Add(new ComboBoxItem() { Content = "300" });
            tb_money.Items.Add(new ComboBoxItem() { Content = "500" });
            tb_money.Items.Add(new ComboBoxItem() { Content = "800" });
            tb_money.Items.Add(new ComboBoxItem() { Content = "1000" });
            tb_money.Items.Add(new ComboBoxItem() { Content = "1500" });
            tb_money.Items.Add(new ComboBoxItem() { Content = "2000" });

            tb_money.SelectedIndex = 0;
            // Parses the selected item's text, so picking 150 sets money to 150.0.
            tb_money.SelectionChanged += new SelectionChangedEventHandler((s1, e1) =>
            {
                money = Convert.ToDouble((tb_money.SelectedItem as ComboBoxItem).Content.ToString());
            });
        }
    }

    public class KeyboardElfItem : UserControl
    {
        public delegate void Update(Security value);
        public event Update ClickHandler;
        private CodeListItem _code_item;
        private TextBlock code_text = new TextBlock() { Width = 64 };
        private ShowTipTextBlock name_text = new ShowTipTextBlock() { Width = 90 };
        /// <summary>
        /// Uses the static market_brush. Static field initialisers run before the first instance is
        /// built, so the brush is ready here even though it is declared further down.
        /// </summary>
        public TextBlock market_text = new TextBlock() { Foreground = KeyboardElfItem.market_brush, Width = 45 };
        private DockPanel format_panel = new DockPanel() { LastChildFill = false };

        public KeyboardElfItem()
        {
            this.Padding = new Thickness(2, 2, 0, 0);

            DockPanel.SetDock(code_text, Dock.Left);
            format_panel.Children.Add(code_text);
            DockPanel.SetDock(name_text, Dock.Left);
            format_panel.Children.Add(name_text);
            DockPanel.SetDock(market_text, Dock.Right);
            format_panel.Children.Add(market_text);
            this.Content = format_panel;

            // The Security is made from the market_str and code of the code_item assigned most
            // recently.
            this.MouseLeftButtonDown += (sender, e) =>
            {
                ClickHandler?.Invoke(new Security(code_item.market_str, code_item.code));
            };
        }

        /// <summary>
        /// Held in a static field, so one brush instance is shared by every row.
        /// </summary>
        internal static Brush market_brush = SolidColorBrushes.CreateFrozenSolidColorBrush(Color.FromRgb(0, 150, 255));
        public static double RowHight = 20;

        /// <summary>
        /// The setter copies the item's display text into the three columns; the getter returns the
        /// stored item for the click handler to use.
        /// </summary>
        public CodeListItem code_item
        {
            set
            {
                _code_item = value;
                code_text.Text = value.code_display;
                name_text.Text = value.name;
                market_text.Text = value.market_display;
            }
            get
            {
                return _code_item;
            }
        }
    }
}
