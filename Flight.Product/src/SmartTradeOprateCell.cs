/*
 * Renders a horizontal row of start, pause and end buttons for one smart trade order, identified
 * by ID. Each button's Tag carries its SmartTradeBtnType, and a click sends the ID with that type
 * to SmartTradeManager's shared instance. The SmartTradeStrategyStatusType property decides which
 * buttons are visible. Its change callback reruns SetControlShow, and the constructor runs it once
 * because the default value raises no change.
 */
using Flight.BusinessModule;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product
{
    public class SmartTradeOprateCell: StackPanel
    {
        /// <summary>
        /// Defaults to 0, so a click before ID is assigned sends 0 to SmartTradeManager.
        /// </summary>
        public static readonly DependencyProperty IDProperty = DependencyProperty.Register("ID", typeof(int), typeof(SmartTradeOprateCell), new PropertyMetadata(0));
        /// <summary>
        /// With the default value Exeing, a new cell starts with pause and end visible and start
        /// collapsed.
        /// </summary>
        public static readonly DependencyProperty SmartTradeStrategyStatusTypeProperty = DependencyProperty.Register("SmartTradeStrategyStatusType", typeof(SmartTradeStrategyStatusType), typeof(SmartTradeOprateCell), new PropertyMetadata(SmartTradeStrategyStatusType.Exeing, SmartTradeStrategyStatusTypeChanged));

        // 算法单Id
        public int ID
        {
            set => SetValue(IDProperty, value);
            get => (int)GetValue(IDProperty);
        }

        // 算法单状态类型，用于确定操作按钮显示隐藏
        public SmartTradeStrategyStatusType SmartTradeStrategyStatusType
        {
            set => SetValue(SmartTradeStrategyStatusTypeProperty, value);
            get => (SmartTradeStrategyStatusType)GetValue(SmartTradeStrategyStatusTypeProperty);
        }

        private Button _btnStart;    // 开始
        private Button _btnBreak;    // 暂停
        private Button _btnEnd;      // 结束


        public SmartTradeOprateCell()
        {
            // Buttons must exist before SetControlShow touches their Visibility, so this call
            // comes first.
            InitControl();
            SetControlShow();
        }

        private void InitControl()
        {
            Orientation = Orientation.Horizontal;
            _btnStart = new Button { Content = "开始", Tag = SmartTradeBtnType.Start, Margin = new Thickness(2, 0, 0, 0), BorderThickness = new Thickness(0), VerticalAlignment = VerticalAlignment.Center };
            _btnBreak = new Button { Content = "暂停", Tag = SmartTradeBtnType.Pause, Margin = new Thickness(2, 0, 0, 0), BorderThickness = new Thickness(0), VerticalAlignment = VerticalAlignment.Center };
            _btnEnd = new Button { Content = "结束", Tag = SmartTradeBtnType.End, BorderThickness = new Thickness(0), VerticalAlignment = VerticalAlignment.Center };

            _btnStart.Click += Button_Click;
            _btnBreak.Click += Button_Click;
            _btnEnd.Click += Button_Click;


            _btnStart.SetBackgroundKey(Privotec.UI.BrushKeys.Transparent);
            _btnBreak.SetBackgroundKey(Privotec.UI.BrushKeys.Transparent);
            _btnEnd.SetBackgroundKey(Privotec.UI.BrushKeys.Transparent);
            _btnEnd.SetForegroundKey(Privotec.UI.BrushKeys.Red5);
            // Child order fixes the left-to-right order as start, pause, end; SetControlShow only
            // collapses buttons and never reorders them.
            this.Children.Add(_btnStart);
            this.Children.Add(_btnBreak);
            this.Children.Add(_btnEnd);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Reads the action from the clicked button's Tag, so one handler serves all three
            // buttons.
            SmartTradeBtnType groupSmartTradeBtnType = (SmartTradeBtnType)(sender as Button).Tag;
            // 开始 暂停 结束
            SmartTradeManager.GetInstance().SetSmartTradeStatus(ID, groupSmartTradeBtnType);
        }

        /// <summary>
        /// Static callback registered in the property metadata; WPF calls it only when the value
        /// actually changes, so the type test routes it to the cell that changed.
        /// </summary>
        private static void SmartTradeStrategyStatusTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SmartTradeOprateCell cell)
            {
                cell.SetControlShow();
            }
        }

        private void SetControlShow()
        {
            SmartTradeStrategyStatusType strategyType = SmartTradeStrategyStatusType;
            switch (strategyType)
            {
                // Default leaves visibility untouched, so switching to Default keeps whichever
                // buttons the previous status showed.
                case SmartTradeStrategyStatusType.Default: // 未输入
                    break;
                // Running state: only pause and end are offered.
                case SmartTradeStrategyStatusType.Exeing:   // 执行中（暂停）
                    _btnStart.Visibility = Visibility.Collapsed;
                    _btnBreak.Visibility = Visibility.Visible;
                    _btnEnd.Visibility = Visibility.Visible;
                    break;
                // Paused state: start resumes and end stays available, while pause is hidden.
                case SmartTradeStrategyStatusType.Pausing:  // 暂停中（执行、终止）
                    _btnStart.Visibility = Visibility.Visible;
                    _btnBreak.Visibility = Visibility.Collapsed;
                    _btnEnd.Visibility = Visibility.Visible;
                    break;
                // End collapses all three buttons, leaving an empty panel.
                case SmartTradeStrategyStatusType.End:  // 执行完成和终止隐藏
                    _btnStart.Visibility = Visibility.Collapsed;
                    _btnBreak.Visibility = Visibility.Collapsed;
                    _btnEnd.Visibility = Visibility.Collapsed;
                    break;
                default:
                    break;
            }
        }
    }
}
