/*
 * Draws a trade action button (buy, sell or cancel) whose label, border colour and tinted
 * background are fixed from the TradeButtonType given at construction. A price text can be shown
 * beside or above the label, and IsVerticalForm chooses that arrangement by rebuilding the inner
 * DockPanel. The whole control dims to 0.7 opacity while the mouse is over it.
 */
using Flight.Base;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Flight.Product
{
    public class StockTradeButton : Border
    {
        Border border;
        DockPanel dpContent;
        TextBlock txtName;
        TextBlock txtExtraContent;
        TextBlock txtSplit;

        double _showPrice;
        bool _isVerticalForm;
        public Controls.DirectionType Direction;
        public TradeButtonType ButtonType;

        public string ButtonAction { get { return txtName.Text; } }

        public double ShowPrice
        {
            get
            {
                return _showPrice;
            }
            set
            {
                // NaN passes this test, since NaN equals nothing, and is then stored as 0. Because
                // the field starts at 0 with empty text, assigning 0 first returns here and leaves
                // the price blank.
                if (_showPrice == value) return;
                if (double.IsNaN(value)) value = 0;
                _showPrice = value;
                txtExtraContent.Text = _showPrice.ToString();
            }

        }

        public bool IsVerticalForm
        {
            get { return _isVerticalForm; }
            set
            {
                _isVerticalForm = value;
                // The DockPanel is empty after construction, so nothing shows until this property
                // is assigned at least once. The vertical form stacks price, separator and label
                // from top to bottom, and cancel buttons omit the separator.
                if (value)
                {
                    dpContent.Children.Clear();
                    dpContent.AddChildFLight(txtExtraContent, Dock.Top);
                    if (ButtonType != TradeButtonType.Cancel)
                        dpContent.AddChildFLight(txtSplit, Dock.Top);
                    dpContent.AddChildFLight(txtName, Dock.Top);
                }
                else
                {
                    // The horizontal form puts the price and then the label from left to right,
                    // with no separator.
                    dpContent.Children.Clear();
                    dpContent.AddChildFLight(txtExtraContent, Dock.Left);
                    dpContent.AddChildFLight(txtName, Dock.Left);
                }
            }
        }

        public StockTradeButton(TradeButtonType tradeButtonType)
        {
            border = new Border() { BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(2) };
            dpContent = new DockPanel() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, LastChildFill = false };
            txtName = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            txtExtraContent = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom, TextTrimming = TextTrimming.CharacterEllipsis };
            txtSplit = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
            // ButtonType must be set before InitMain, which reads it for the label and colour;
            // changing the field later does not recolour the button.
            ButtonType = tradeButtonType;
            InitMain();
            Child = border;

            MouseEnter += (sender, e) => { Opacity = 0.7; };
            MouseLeave += (sender, e) => { Opacity = 1; };
        }

        private Border InitMain()
        {
            txtName.Text = GetButtonContent();
            txtName.SetResourceReference(TextBlock.FontSizeProperty, FontKeys.Normal);
            txtName.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C1);

            txtExtraContent.SetForegroundKey(BrushKeys.DataUnchanged);
            txtSplit.Text = "|";
            txtSplit.SetForegroundKey(BrushKeys.DataUnchanged);

            border.SetBorderBrushKey(GetButtonBrushKey());
            // Replaces the DataUnchanged colour set above, so the separator takes the button's own
            // colour.
            txtSplit.SetForegroundKey(GetButtonBrushKey());
            // Clone gives a modifiable copy, so lowering its opacity to 0.2 tints only this
            // background and not the shared theme brush.
            Brush brush = Theme.Brushes[GetButtonBrushKey()].Clone();
            brush.Opacity = 0.2;
            border.Background = brush;
            border.Child = dpContent;

            return border;
        }

        private string GetButtonBrushKey()
        {
            // Red4 is the default for buy and for any other type; Sell gives Green5 and Cancel
            // gives Blue6.
            string brush = BrushKeys.Red4;
            if (ButtonType == TradeButtonType.Cancel)
            {
                return BrushKeys.Blue6;
            }
            else if (ButtonType == TradeButtonType.Sell)
            {
                return BrushKeys.Green5;
            }
            return brush;
        }

        private string GetButtonContent()
        {
            // Any type other than sell or cancel is labelled "buy"; sell is "卖出", cancel is "撤单".
            string content = "买入";
            if (ButtonType == TradeButtonType.Buy)
            {
                return "买入";
            }
            else if (ButtonType == TradeButtonType.Sell)
            {
                return "卖出";
            }
            else if (ButtonType == TradeButtonType.Cancel)
            {
                return "撤单";
            }
            return content;
        }
    }
}
