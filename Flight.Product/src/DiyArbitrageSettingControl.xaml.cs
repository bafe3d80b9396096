/*
 * A WPF settings panel for arbitrage trading that loads a DiyArbitrageSettingConfig from
 * AppService.ConfigAccessor into its controls, then writes each user edit back through
 * DiyArbitrageHelper.UpdateConfig. Each editable control carries a Tag whose text is parsed as a
 * DiyArbitrageSettingType, so the shared handlers know which setting changed. The radio, combo and
 * text handlers return early until the control is loaded, so filling the controls at construction
 * does not write back. The risk-release combo box is rebuilt from the stored config whenever its
 * seconds or tick inputs change, so its labels show the current numbers.
 */
using Flight.API;
using Flight.Base;
using Flight.Sdk.Business;
using Privotec.CompositeControl;
using Privotec.UI.StandardWindows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using Privotec.Interface;
using Flight.TradeCenter;

namespace Flight.Product
{
    /// <summary>
    /// DiyArbitrageSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class DiyArbitrageSettingControl : UserControl, ISelectedIndexSettable
    {
        /// <summary>
        /// Holds three of the five order types in AllOrderTypeDic; GreatestOrder and MKT are left
        /// out. Each value is the enum's description text.
        /// </summary>
        public Dictionary<OrderType, string> AllTriggerOrderTypeDic { get; set; } = new Dictionary<OrderType, string>()
        {
            //条件单,
            {OrderType.ConditionalOrder,OrderType.ConditionalOrder.GetEnumDescription() },
            //止损单,
            {OrderType.StopOrder,OrderType.StopOrder.GetEnumDescription() },
             //跳转追单,
            {OrderType.Jump,OrderType.Jump.GetEnumDescription() },

        };
        public Dictionary<OrderType, string> AllOrderTypeDic { get; set; } = new Dictionary<OrderType, string>()
        {
            //条件单,
            {OrderType.ConditionalOrder,OrderType.ConditionalOrder.GetEnumDescription() },
            //止损单,
            {OrderType.StopOrder,OrderType.StopOrder.GetEnumDescription() },
            //最优单,
            {OrderType.GreatestOrder,OrderType.GreatestOrder.GetEnumDescription() },
            //市价单,
            {OrderType.MKT,OrderType.MKT.GetEnumDescription() },
             //跳转追单,
            {OrderType.Jump,OrderType.Jump.GetEnumDescription() },
        };

        /// <summary>
        /// Offers follow counts 1 through 10, with the number itself as the display text.
        /// </summary>
        public Dictionary<int, string> AllFollowCountDic { get; set; } = new Dictionary<int, string>()
        {
            {1,"1" },
            {2,"2" },
            {3,"3" },
            {4,"4" },
            {5,"5" },
            {6,"6" },
            {7,"7" },
            {8,"8" },
            {9,"9" },
            {10,"10" },

        };
        /// <summary>
        /// Offers follow tick offsets 1 through 5.
        /// </summary>
        public Dictionary<int, string> FollowTickAmountDic { get; set; } = new Dictionary<int, string>()
        {
            {1,"1" },
            {2,"2" },
            {3,"3" },
            {4,"4" },
            {5,"5" },

        };

        public DiyArbitrageSettingControl()
        {
            InitializeComponent();
            // The handler is attached before the index is set, so setting index 0 runs it and
            // shows the basic panel from the start.
            _listBox.SelectionChanged += _listBox_SelectionChanged;
            _listBox.SelectedIndex = 0;
            // This runs before the control is loaded, so the guarded change handlers ignore the
            // values it assigns.
            InitControls();
        }

        /// <summary>
        /// 以窗口模式打开
        /// </summary>
        public static void ShowInWindow(Window owner)
        {
            // Opens the panel as a modal dialog centred on screen; the call returns only when the
            // window closes.
            var window = new BusinessWindow(new DiyArbitrageSettingControl(), BottomBarType.ConfirmOrCancel)
            {
                Title = $"套利交易设置",
            };

            window.Owner = owner;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.ShowDialog();
        }

        /// <summary>
        /// Index 0 shows the basic settings and every other index shows the algorithm settings, so
        /// exactly one panel is visible.
        /// </summary>
        private void _listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //基本设置
            if (_listBox.SelectedIndex == 0)
            {
                _basicSetting.Visibility = Visibility.Visible;
                _algorithmSetting.Visibility = Visibility.Collapsed;
            }
            //算法设置
            else
            {
                _basicSetting.Visibility = Visibility.Collapsed;
                _algorithmSetting.Visibility = Visibility.Visible;
            }
        }

        private void _btnCondiFollowSetting_Click(object sender, RoutedEventArgs e)
        {
            //窗体
            using (var control = new CondFollowTickOffsetControl())
            {
                // The offset control is disposed when the dialog closes, because it is created in
                // the surrounding using block.
                var window = new BusinessWindow(control, BottomBarType.ConfirmOrCancel)
                {
                    Title = $"条件追单偏离TICK设置",
                };

                window.Owner = Window.GetWindow(this);
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.ShowDialog();
            }
        }

        private void _btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Stores a freshly constructed config in place of the saved one, then fills the
            // controls again from it. Because the control is loaded by then, this refill can raise
            // the change handlers, which write back the values just read.
            var config = new DiyArbitrageSettingConfig();
            AppService.ConfigAccessor.Set(config);
            InitControls();
        }

        #region 基本设置
        /// <summary>
        /// Click is raised only by the user and not by setting IsChecked in code, so this handler
        /// needs no IsLoaded guard.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            // A checkbox without a Tag is ignored, as is a Tag that does not name a
            // DiyArbitrageSettingType.
            if (checkbox.Tag == null)
                return;
            if (Enum.TryParse(checkbox.Tag.ToString(), out DiyArbitrageSettingType type))
            {
                DiyArbitrageHelper.UpdateConfig(type, checkbox.IsChecked);
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Returns before load so that the initial IsChecked assignments in InitControls are
            // not written back.
            if (IsLoaded == false)
            {
                return;
            }
            var radioButton = sender as RadioButton;
            bool value = false;
            if (radioButton.IsChecked.HasValue)
            {
                value = radioButton.IsChecked.Value;
            }

            // Only the button that became checked reaches this handler. The button it replaces
            // raises Unchecked, which this handler does not receive, so that button gets no update
            // here.
            if (Enum.TryParse(radioButton.Tag.ToString(), out DiyArbitrageSettingType type))
            {
                DiyArbitrageHelper.UpdateConfig(type, value);
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsLoaded == false)
            {
                return;
            }
            var comboBox = sender as ComboBox;
            if (Enum.TryParse(comboBox.Tag.ToString(), out DiyArbitrageSettingType type))
            {
                // The first four settings store the selected value of the combo box, while the
                // risk-release setting stores its selected index.
                switch (type)
                {
                    //主动腿/被动腿追单方式、追单次数、追单偏离TICK
                    case DiyArbitrageSettingType.TriggerOrderType:
                    case DiyArbitrageSettingType.CleanOrderType:
                    case DiyArbitrageSettingType.MaxFollowCount:
                    case DiyArbitrageSettingType.FollowTickAmount:
                        {
                            DiyArbitrageHelper.UpdateConfig(type, comboBox.SelectedValue);
                        }
                        break;
                    //解除风险关联设置
                    case DiyArbitrageSettingType.UnitiativeRiskAttachType:
                        {
                            //验证解除风险关联设置
                            int.TryParse(_numTbWaitSecondsForClean.Text, out int seconds);
                            int.TryParse(_numTbTickOffsetForClean.Text, out int tick);
                            // Text that fails to parse leaves seconds or tick at 0, which fails
                            // the check below. The cast requires the item order built in
                            // InitUninitiativeRiskAttachCombobox to match the enum's numeric
                            // order.
                            switch ((UnInitiativeLegRiskAttachType)comboBox.SelectedIndex)
                            {
                                case UnInitiativeLegRiskAttachType.OrderNotFilledSeconds:
                                    {
                                        if (seconds < 1)
                                        {
                                            MessageTipWindowShow.GlobalTipShow("请先输入未成交时间", "GeometryGroup.Warning");
                                            // Clearing the index re-enters this handler with index
                                            // -1, which matches no case. After the switch, -1 is
                                            // the index that gets stored.
                                            comboBox.SelectedIndex = -1;
                                            break;
                                        }
                                    }
                                    break;
                                case UnInitiativeLegRiskAttachType.TickOffset:
                                    {
                                        if (tick < 1)
                                        {
                                            MessageTipWindowShow.GlobalTipShow("请先输入偏离值", "GeometryGroup.Warning");
                                            comboBox.SelectedIndex = -1;
                                            break;
                                        }
                                    }
                                    break;
                                case UnInitiativeLegRiskAttachType.Or:
                                case UnInitiativeLegRiskAttachType.And:
                                    {
                                        if (seconds < 1 || tick < 1)
                                        {
                                            MessageTipWindowShow.GlobalTipShow("请先输入未成交时间和偏离值", "GeometryGroup.Warning");
                                            comboBox.SelectedIndex = -1;
                                            break;
                                        }
                                    }
                                    break;
                            }
                            // A valid choice stores its index. For example, choosing the third
                            // item with seconds 5 and tick 3 stores 2.
                            DiyArbitrageHelper.UpdateConfig(type, comboBox.SelectedIndex);
                        }
                        break;
                    default:
                        break;

                }
            }
        }

        /// <summary>
        /// Text that does not parse as an integer, such as an empty box, is ignored and leaves the
        /// stored value unchanged.
        /// </summary>
        private async void NumberTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsLoaded == false)
            {
                return;
            }
            var textbox = sender as TextBox;
            if (Enum.TryParse(textbox.Tag.ToString(), out DiyArbitrageSettingType type) && int.TryParse(textbox.Text, out int value))
            {
                var config = AppService.ConfigAccessor.Get<DiyArbitrageSettingConfig>();
                switch (type)
                {
                    //追单-保持时间
                    case DiyArbitrageSettingType.KeepFollowSeconds:
                    //主动腿风险关联-撤单未成交时间
                    case DiyArbitrageSettingType.WaitForCancelSeconds:
                        {
                            DiyArbitrageHelper.UpdateConfig(type, value);
                        }
                        break;
                    //解除风险关联-未成交时间、偏离值
                    case DiyArbitrageSettingType.ToUnitiativeRiskAttachSeconds:
                    case DiyArbitrageSettingType.UninitiativeRiskAttachTickOffset:
                        {
                            // After a new seconds or tick value is stored, the risk-release combo
                            // box is rebuilt so that its item texts show the new number.
                            DiyArbitrageHelper.UpdateConfig(type, value);
                            InitUninitiativeRiskAttachCombobox();
                            break;
                        }
                    default:
                        break;
                }
            }
        }
        #endregion

        #region 初始化
        /// <summary>
        /// Reads the config once and pushes each field into its control. SelectedValue assignments
        /// rely on the combo boxes holding matching keys; a value with no matching key leaves no
        /// selection.
        /// </summary>
        private async Task InitControls()
        {
            var config = AppService.ConfigAccessor.Get<DiyArbitrageSettingConfig>();
            //显示确认弹窗
            _cbOrderConfirm.IsChecked = config.OrderConfirm;
            //支持双击下单
            _cbDoubleClick.IsChecked = config.DoubleClickConfirm;
            //启用联动
            _cbLinkCode.IsChecked = config.LinkCode;
            //报单操盘独立显示
            _cbShowIndependently.IsChecked = config.OrderWidgetShowIndependently;
            //操盘模式
            _rbAuto.IsChecked = config.AutoOpenClose;
            // The two radio buttons always receive opposite states, so exactly one operating mode
            // shows as checked.
            _rbTraditional.IsChecked = !config.AutoOpenClose;
            //主、被动腿追单方式
            _cbDefaultTriggerOrderType.SelectedValue = config.DefaultTriggerOrderType;
            _cbCleanOrderType.SelectedValue = config.CleanOrderType;
            //追单次数
            _cbFollowCount.SelectedValue = config.MaxFollowCount;
            //追单保持
            _numKeepFollowSeconds.Text = config.KeepFollowSeconds.ToString();
            //追单偏离TICK
            _cbFollowTickAmount.SelectedValue = config.FollowTickAmount;
            //主动腿风险关联-启用风险关联
            _cbInitiativeRiskAttach.IsChecked = config.InitiativeRiskAttach.IsOpen;
            //主动腿风险关联-撤单未成交时间
            _numTbInitiativeWaitSeconds.Text = config.InitiativeRiskAttach.WaitForCancelSeconds.ToString();
            //解除风险关联-未成交时间
            _numTbWaitSecondsForClean.Text = config.UnInitiativeRiskAttach.OrderNotFilledSeconds.ToString();
            //解除风险关联-偏离值
            _numTbTickOffsetForClean.Text = config.UnInitiativeRiskAttach.TickOffset.ToString();
            // The risk-release combo box is filled last, after its seconds and tick text boxes,
            // because its labels are built from the same config values.
            InitUninitiativeRiskAttachCombobox();
        }
        private async Task InitUninitiativeRiskAttachCombobox()
        {
            var config = AppService.ConfigAccessor.Get<DiyArbitrageSettingConfig>();
            //解除风险关联设置
            _cbUninitiativeRiskAttach.SelectionChanged -= ComboBox_SelectionChanged;
            // The handler is detached before this point, so clearing the items and setting the
            // index below do not trigger validation or write back to the config.
            _cbUninitiativeRiskAttach.Items.Clear();
            var unCbItem1 = new ComboBoxItem();
            var unCbItem2 = new ComboBoxItem();
            var unCbItem3 = new ComboBoxItem();
            var unCbItem4 = new ComboBoxItem();
            var seconds = config.UnInitiativeRiskAttach.OrderNotFilledSeconds;
            var tick = config.UnInitiativeRiskAttach.TickOffset;
            // A value of 0 is shown as "--". For example, seconds 5 and tick 0 give "5秒未成交" and
            // "偏离初始值--个TICK", and the third item joins them with " 或 ".
            var text1 = seconds == 0 ? "--秒未成交" : $"{seconds}秒未成交";
            var text2 = tick == 0 ? "偏离初始值--个TICK" : $"偏离初始值{tick}个TICK";
            unCbItem1.Content = text1;
            unCbItem2.Content = text2;
            unCbItem3.Content = text1 + " 或 " + text2;
            unCbItem4.Content = text1 + " 且 " + text2;
            _cbUninitiativeRiskAttach.Items.Add(unCbItem1);
            _cbUninitiativeRiskAttach.Items.Add(unCbItem2);
            _cbUninitiativeRiskAttach.Items.Add(unCbItem3);
            _cbUninitiativeRiskAttach.Items.Add(unCbItem4);
            // The stored enum value is used directly as the item index, which matches the four
            // items added in enum order.
            _cbUninitiativeRiskAttach.SelectedIndex = (int)config.UnInitiativeRiskAttach.RiskAttachType;
            // The handler is reattached only after the selection is restored, so later user
            // changes are validated and stored again.
            _cbUninitiativeRiskAttach.SelectionChanged += ComboBox_SelectionChanged;
        }
        #endregion
        public void SetSelectedIndex(int index)
        {
            if (_listBox == null)
                return;
            // An index outside 0 to Count-1 is ignored and the current page stays; with two items,
            // for example, only 0 and 1 take effect.
            if (index < 0 || index >= _listBox.Items.Count)
                return;
            _listBox.SelectedIndex = index;
        }
    }
}
