/*
 * Shows a 24-pixel-high row with an expand/collapse arrow and a cell of operation buttons, placed
 * side by side in a DockPanel. Dependency properties drive the row. ArrowExpand switches the up
 * and down icons, ArrowVisibility and OperateCellVisibility are bound to the arrow label and the
 * inner cell, ListButtonType is bound through to the inner PositionOprateCell, and
 * StrategyStatusType picks which buttons the inner cell shows. On Loaded the control finds an
 * IArrowOperate ancestor to receive arrow clicks, then applies the current status once.
 */
using Flight.BusinessModule;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Flight.Product
{
    public class DiyArbitrageOprateCell : UserControl
    {
        /// <summary>
        /// Button list passed to the inner cell through the binding made in CreateOperateCell; the
        /// default is null.
        /// </summary>
        public static readonly DependencyProperty ListButtonTypeProperty = DependencyProperty.Register("ListButtonType", typeof(List<OprateButtonType>), typeof(DiyArbitrageOprateCell), new PropertyMetadata(null));

        public List<OprateButtonType> ListButtonType
        {
            get { return (List<OprateButtonType>)GetValue(ListButtonTypeProperty); }
            set { SetValue(ListButtonTypeProperty, value); }
        }

        /// <summary>
        /// Bound to the arrow label's Visibility in CreateArrow; the default Visible shows the
        /// arrow.
        /// </summary>
        public static readonly DependencyProperty ArrowVisibilityProperty = DependencyProperty.Register("ArrowVisibility", typeof(Visibility), typeof(DiyArbitrageOprateCell), new PropertyMetadata(Visibility.Visible));
        public Visibility ArrowVisibility
        {
            get { return (Visibility)GetValue(ArrowVisibilityProperty); }
            set { SetValue(ArrowVisibilityProperty, value); }
        }

        /// <summary>
        /// The default false means collapsed, which matches the down icon being visible at
        /// construction; changes reach SetArrowStatus through ArrowExpandChanged.
        /// </summary>
        public static readonly DependencyProperty ArrowExpandProperty = DependencyProperty.Register("ArrowExpand", typeof(bool), typeof(DiyArbitrageOprateCell),  new PropertyMetadata(false, ArrowExpandChanged));

        public bool ArrowExpand
        {
            get { return (bool)GetValue(ArrowExpandProperty); }
            set { SetValue(ArrowExpandProperty, value); }
        }

        /// <summary>
        /// The metadata callback is static, so it casts the sender and forwards the new bool to
        /// that instance.
        /// </summary>
        private static void ArrowExpandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DiyArbitrageOprateCell node)
            {
                node.SetArrowStatus((bool)e.NewValue);
            }
        }

        /// <summary>
        /// Bound to the inner PositionOprateCell's Visibility, so hiding it hides every operation
        /// button together.
        /// </summary>
        public static readonly DependencyProperty OperateCellVisibilityProperty = DependencyProperty.Register("OperateCellVisibility", typeof(Visibility), typeof(DiyArbitrageOprateCell), new PropertyMetadata(Visibility.Visible));
        public Visibility OperateCellVisibility
        {
            get { return (Visibility)GetValue(OperateCellVisibilityProperty); }
            set { SetValue(OperateCellVisibilityProperty, value); }
        }

        /// <summary>
        /// The default is UnStarted. Each change goes through StrategyStatusChanged and rebuilds
        /// the set of visible buttons.
        /// </summary>
        public static readonly DependencyProperty StrategyStatusTypeProperty = DependencyProperty.Register("StrategyStatusType", typeof(SmartTradeStrategyStatusType), typeof(DiyArbitrageOprateCell), new PropertyMetadata(SmartTradeStrategyStatusType.UnStarted, StrategyStatusChanged));

        public SmartTradeStrategyStatusType StrategyStatusType
        {
            get { return (SmartTradeStrategyStatusType)GetValue(StrategyStatusTypeProperty); }
            set { SetValue(StrategyStatusTypeProperty, value); }
        }

        /// <summary>
        /// The arrow is added before the cell, so in the DockPanel (default Dock Left,
        /// LastChildFill true) the arrow sits at the left and the cell fills the rest.
        /// </summary>
        public DiyArbitrageOprateCell()
        {
            Height = 24;
            this.SetBackgroundKey(BrushKeys.Transparent);

            DockPanel dockPanel = new DockPanel();
            dockPanel.Children.Add(CreateArrow());
            dockPanel.Children.Add(CreateOperateCell());

            Content = dockPanel;

            // The ancestor lookup waits for Loaded because the visual parent chain does not exist
            // yet inside the constructor.
            this.Loaded += PositionOprateCell_Loaded;
        }

        /// <summary>
        /// Stays null if no IArrowOperate ancestor is found; arrow clicks then do nothing.
        /// </summary>
        private IArrowOperate _arrowOprate;
        private Label? _btnArrow;
        private PrivotecIcon _iconDown;
        private PrivotecIcon _iconUp;
        /// <summary>
        /// Expanded shows the up icon and hides the down icon, and collapsed does the reverse; it
        /// returns early if the icons have not been built.
        /// </summary>
        public void SetArrowStatus(bool isExpand)
        {
            if (_iconDown == null || _iconUp == null)
                return;

            _iconDown.Visibility = isExpand ? Visibility.Collapsed : Visibility.Visible;
            _iconUp.Visibility = isExpand ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Maps the status to buttons: UnStarted gives Start, Running gives Pause, and Terminated
        /// gives Pause, Start and End. Any other status gives an empty list and so hides every
        /// button. This pushes the list to the cell directly, apart from the ListButtonType
        /// binding.
        /// </summary>
        public void UpdateBtnVisibility(SmartTradeStrategyStatusType status)
        {
            List<OprateButtonType> buttonList = new List<OprateButtonType>();
            switch (status)
            {
                case SmartTradeStrategyStatusType.UnStarted:
                    buttonList.AddRange(new List<OprateButtonType>()
                    {
                        OprateButtonType.Start
                    });
                    break;
                case SmartTradeStrategyStatusType.Running:
                    buttonList.AddRange(new List<OprateButtonType>()
                    {
                        OprateButtonType.Pause
                    });
                    break;
                case SmartTradeStrategyStatusType.Terminated:
                    buttonList.AddRange(new List<OprateButtonType>()
                    {
                        OprateButtonType.Pause,
                        OprateButtonType.Start,
                        OprateButtonType.End
                    });
                    break;
                default:
                    break;
            }

            // Relies on _cell having been created by CreateOperateCell in the constructor.
            _cell.UpdateBtnVisibility(buttonList);
        }

        private void PositionOprateCell_Loaded(object sender, RoutedEventArgs e)
        {
            // Walks up the visual tree to the nearest element that implements IArrowOperate.
            _arrowOprate = Privotec.Sdk.Helpers.FindVisualParent<IArrowOperate>(this);

            // StrategyStatusChanged fires only on a change, so a cell left at the default
            // UnStarted would otherwise never get its Start button.
            UpdateBtnVisibility(StrategyStatusType);
        }

        /// <summary>
        /// Both icons sit in the same Grid cell, one on top of the other; only their Visibility is
        /// switched, so the layout size stays the same.
        /// </summary>
        private UIElement CreateArrow()
        {
            _iconDown = new PrivotecIcon("GeometryGroup.BottomPanel")
            {
                SizePattern = IconSizePattern.Size1,
                Margin = new Thickness(0, 0, 10, 0)
            };

            _iconUp = new PrivotecIcon("GeometryGroup.TopPanel")
            {
                SizePattern = IconSizePattern.Size1,
                Visibility = Visibility.Collapsed,
                Margin = new Thickness(0, 0, 10, 0)
            };
            Grid grid = new Grid();
            grid.Children.Add(_iconDown);
            grid.Children.Add(_iconUp);

            _btnArrow = new Label()
            {
                Content = grid,
                Margin = new Thickness(5, 0, 0, 0),
                BorderThickness = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center
            };
            // The binding uses this control as its Source, so the label follows ArrowVisibility
            // without needing a DataContext.
            Binding bindingVisibility = new Binding() { Path = new PropertyPath(ArrowVisibilityProperty), Source = this };
            _btnArrow.SetBinding(UIElement.VisibilityProperty, bindingVisibility);

            // Label has no Click event, so a left-button release stands in for it.
            _btnArrow.PreviewMouseLeftButtonUp += BtnArrow_Click;
            return _btnArrow;
        }

        /// <summary>
        /// A visible down icon means the collapsed state, so ExpandCollapsed gets true then and
        /// false otherwise. The icons themselves change only when ArrowExpand is set from outside,
        /// not here.
        /// </summary>
        private void BtnArrow_Click(object sender, RoutedEventArgs e)
        {
            bool isDownVisible = _iconDown.IsVisible;
            _arrowOprate?.ExpandCollapsed(isDownVisible);
        }

        private PositionOprateCell? _cell;

        private UIElement CreateOperateCell()
        {
            _cell = new PositionOprateCell();
            _cell.IsButtonClickStyle = false;
            //操作按钮Visibility
            Binding bindingOperateCellVisibility = new Binding() { Path = new PropertyPath(OperateCellVisibilityProperty), Source = this };
            // Binds the inner cell's visibility to OperateCellVisibility on this control.
            _cell.SetBinding(UIElement.VisibilityProperty, bindingOperateCellVisibility);

            //操作按钮List
            Binding BindingButton = new Binding() { Path = new PropertyPath(DiyArbitrageOprateCell.ListButtonTypeProperty), Source = this };
            // Any later ListButtonType value on this control flows to the inner cell through this
            // binding.
            _cell.SetBinding(PositionOprateCell.ListButtonTypeProperty, BindingButton);
            return _cell;
        }

        /// <summary>
        /// Ignores senders that are not a DiyArbitrageOprateCell and passes the new status on to
        /// UpdateBtnVisibility.
        /// </summary>
        private static void StrategyStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SmartTradeStrategyStatusType status = (SmartTradeStrategyStatusType)e.NewValue;

            DiyArbitrageOprateCell? node = d as DiyArbitrageOprateCell;
            if (node == null) return;
            node.UpdateBtnVisibility(status);
        }

    }
}
