/*
 * A numeric spin text box cell for editing an order volume. The bound OrderVolumn string is copied
 * into Text, and when the cell gets keyboard focus a popup with a confirm icon and a close icon
 * opens beneath it. Confirming with the icon or Enter parses Text as an integer and, unless
 * IsWarning is set, passes it to the nearest visual ancestor implementing IModifyVolumn. Closing
 * the popup or losing focus puts the bound value back into Text and calls SetFocus on that
 * ancestor.
 */
namespace Flight.Product;

using System.Windows;
using Flight.Product.Controls;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;

public class OrderVolumeCell : FlightNumberTextBoxSpin
{
    /// <summary>
    /// The default is an empty string. Each change calls SetVolumn, which overwrites whatever the
    /// user has typed.
    /// </summary>
    public static readonly DependencyProperty OrderVolumnProperty =
        DependencyProperty.Register(
            nameof(OrderVolumn),
            typeof(string),
            typeof(OrderVolumeCell),
            new PropertyMetadata(string.Empty, OrderVolumnChanged));


    public string OrderVolumn
    {
        get { return (string) GetValue(OrderVolumnProperty); }
        set { SetValue(OrderVolumnProperty, value); }
    }

    private static void OrderVolumnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is OrderVolumeCell orderVolumeCell)
        {
            orderVolumeCell.SetVolumn();
        }
    }

    private readonly PrivotecIcon _privotecIconcheckMark = new("GeometryGroup.CheckMark", BrushKeys.Green6, BrushKeys.Green6)
    {
        SizePattern = IconSizePattern.Small,
        VerticalAlignment = VerticalAlignment.Center,
        HorizontalAlignment = HorizontalAlignment.Center,
        Cursor = System.Windows.Input.Cursors.Hand
    };

    private readonly PrivotecIcon _privotecIconClose = new("GeometryGroup.CloseBtn", BrushKeys.Red6, BrushKeys.Red6)
    {
        VerticalAlignment = VerticalAlignment.Center,
        HorizontalAlignment = HorizontalAlignment.Center,
        Cursor = System.Windows.Input.Cursors.Hand
    };

    public OrderVolumeCell()
    {
        this.IsShowPopup = false;
        // The ancestor lookup waits for Loaded, because the visual parent chain does not exist
        // until the control is in the tree.
        Loaded += OrderPriceCell_Loaded;

        GotKeyboardFocus += OrderPriceCell_GotKeyboardFocus;
        LostKeyboardFocus += OrderPriceCell_LostKeyboardFocus;
        _privotecIconcheckMark.MouseDown += _privotecIconcheckMark_MouseDown;
        _privotecIconClose.MouseDown += _privotecIconClose_MouseDown;
        this.KeyDown += OrderVolumeCell_KeyDown;
    }

    private void OrderVolumeCell_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        // Enter commits without closing the popup. Text that fails TryParse, such as "12.5" or "",
        // makes no call.
        if (e.Key == System.Windows.Input.Key.Enter)
        {
            if (!IsWarning)
            {
                if (int.TryParse(this.Text, out int orderVolumn))
                {
                    this._modifyVolumn?.FastModifyVolumn(orderVolumn);
                }
            }
        }
    }

    private void SetVolumn()
    {
        this.Text = OrderVolumn;
    }

    private void _privotecIconClose_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        this.SetPopUp(false);
    }

    private void OrderPriceCell_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
    {
        this.SetPopUp(false);
    }

    private void OrderPriceCell_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
    {
        this.SetPopUp(true);
    }

    /// <summary>
    /// Opening the popup builds it on first use and reuses it afterwards. Any hide path also
    /// reverts Text, even when the popup was never created.
    /// </summary>
    private void SetPopUp(bool isShow)
    {
        if (isShow)
        {
            if (_popup is null)
            {
                CreatPopUp();
            }

            // With HorizontalOffset 1, a width of ActualWidth - 2 leaves a 1-pixel inset on each
            // side. For example, an 80-wide cell gets a 78-wide strip.
            _grid.Width = this.ActualWidth - 2;
            _popup.IsOpen = true;

            return;
        }

        if (_popup is not null)
        {
            if (_popup.IsOpen)
            {
                _popup.IsOpen = false;
            }
        }

        // This runs even after a successful confirm, so the displayed number changes only when the
        // ancestor updates OrderVolumn.
        this.Text = OrderVolumn;
        _modifyVolumn?.SetFocus();
    }

    private void _privotecIconcheckMark_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (!IsWarning)
        {
            if (int.TryParse(this.Text, out int orderVolumn))
            {
                _modifyVolumn?.FastModifyVolumn(orderVolumn);
                // The popup closes only after a parse succeeds. A warning or bad input leaves it
                // open for correction.
                this.SetPopUp(false);
            }
        }
    }

    private System.Windows.Controls.Grid _grid;

    private IModifyVolumn _modifyVolumn;

    private void OrderPriceCell_Loaded(object sender, RoutedEventArgs e)
    {
        // If no ancestor implements the interface, this stays null and every null-conditional call
        // on it does nothing.
        this._modifyVolumn = this.FindVisualParent<IModifyVolumn>();
    }

    private NonTopmostPopup _popup;

    private void CreatPopUp()
    {
        // The strip has a fixed height of 22 and two equal star columns, with the check mark on
        // the left and close on the right.
        _grid = new System.Windows.Controls.Grid() {Height = 22};
        _grid.SetBackgroundKey(BrushKeys.Blue3);
        _grid.AddColumns(new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star));
        _grid.AddChildFLight(_privotecIconcheckMark, 0, 0);
        _grid.AddChildFLight(_privotecIconClose, 1, 0);
        _popup = new NonTopmostPopup
        {
            StaysOpen = true,
            Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom,
            PlacementTarget = this,
            Child = _grid,
            HorizontalOffset = 1,

        };

        _popup.SetPopupPlacementTarget(Window.GetWindow(this));
    }
}
