/*
 * Builds the keyboard-order settings panel from KeyBoardTradeManager.KeyBoardOrderKeys and writes
 * changes back to it. InitControl fills five editable lists with one row control per saved entry,
 * or one blank row when a list is empty. It then adds one fixed row per entry of _orderEnums and
 * sets the three check boxes. Row controls raise DeleteBuySellControl, which removes them from the
 * panel that matches their order type, while the add buttons and the context menu append blank
 * rows. Check box clicks copy the flag into the shared config and save it. Reset clears every
 * panel, resets the config and runs InitControl again.
 */
using Flight.Product.Controls;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Privotec.Sdk;
using Jalsavan.Sdk;
using Privotec.UI.StandardWindows;
using Flight.Sdk;
using Flight.Base;

namespace Flight.Product {
    public partial class KeyBoardOrderSettingControl : UserControl
    {
        /// <summary>
        /// Opened below BtnHand; its three items append blank rows to the hand, specified-quantity
        /// and multiple lists.
        /// </summary>
        ContextMenu _rightMenu = null;
        /// <summary>
        /// Fixed set and order of the ten keys shown in the other-keys list; CreatOtherControl
        /// builds one row for each, whether or not the config has a saved entry for it.
        /// </summary>
        List<KeyBoardOrder> _orderEnums = new List<KeyBoardOrder>() {
            KeyBoardOrder.BuyOpen,KeyBoardOrder.SellClose,KeyBoardOrder.SellOpen,KeyBoardOrder.BuyClose,
            KeyBoardOrder.OneKeyClosePosition,KeyBoardOrder.BuyCloseByOppsoitPrice,KeyBoardOrder.SellCloseByOppsoitPrice,
            KeyBoardOrder.BuyOpenByOppsoitPrice,KeyBoardOrder.SellOpenByOppsoitPrice,KeyBoardOrder.CancelAllOrders };
        public KeyBoardOrderSettingControl()
        {
            this.MouseDown += KeyBoardOrderSettingControl_MouseDown;
            this.IsVisibleChanged += KeyBoardOrderSettingControl_IsVisibleChanged;
            InitializeComponent();
            InitControl();
            // The menu is created after InitControl and must exist before CreateGroupMenu adds its
            // items, or that call would hit a null field.
            _rightMenu = new ContextMenu();
            _rightMenu.PlacementTarget = BtnHand;
            _rightMenu.Placement = PlacementMode.Bottom;
            CreateGroupMenu();
        }

        private void KeyBoardOrderSettingControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (this.IsVisible) {
                // Focus is queued at Background priority, so it runs after the pending layout and
                // render work of the newly shown control rather than inside the visibility change
                // itself.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => {
                    gridInScroll.Focus();
                }));
            }
        }

        private void KeyBoardOrderSettingControl_MouseDown(object sender, MouseButtonEventArgs e) {
            // A click on any area of the control that reaches this handler moves keyboard focus to
            // gridInScroll, taking it away from whichever child held it.
            gridInScroll.Focus();
        }

        /// <summary>
        /// Reads every list from KeyBoardTradeManager.KeyBoardOrderKeys and only appends rows; it
        /// never clears the panels, so any caller other than the constructor must clear them first,
        /// as BtnReset_Click does.
        /// </summary>
        private void InitControl()
        {
            // A saved list with no entries still gets one row created with null data, so each
            // section shows at least one entry to fill in.
            if (KeyBoardTradeManager.KeyBoardOrderKeys.Purchaselimits.Count > 0)
            {
                KeyBoardTradeManager.KeyBoardOrderKeys.Purchaselimits.ForEach(o=> {
                    CreatePurchaselimit(o);
                });
            }
            else
            {
                CreatePurchaselimit();
            }

            if (KeyBoardTradeManager.KeyBoardOrderKeys.SellLimits.Count > 0)
            {
                KeyBoardTradeManager.KeyBoardOrderKeys.SellLimits.ForEach(o=> {
                    CreateSellLimit(o);
                });
            }
            else
            {
                CreateSellLimit();
            }

            if (KeyBoardTradeManager.KeyBoardOrderKeys.HandPlusOrReduces.Count > 0)
            {
                KeyBoardTradeManager.KeyBoardOrderKeys.HandPlusOrReduces.ForEach(o=> {
                    CreateHandPlusOrReduce(o);
                });
            }
            else
            {
                CreateHandPlusOrReduce();
            }

            if (KeyBoardTradeManager.KeyBoardOrderKeys.SpecifiedQuantitys.Count > 0)
            {
                KeyBoardTradeManager.KeyBoardOrderKeys.SpecifiedQuantitys.ForEach(o => {
                    CreateSpecifiedQuantity(o);
                });
            }
            else
            {
                CreateSpecifiedQuantity();
            }

            if (KeyBoardTradeManager.KeyBoardOrderKeys.PlusOrReduceMultiples.Count > 0)
            {
                KeyBoardTradeManager.KeyBoardOrderKeys.PlusOrReduceMultiples.ForEach(o => {
                    CreatePlusOrReduceMultiple(o);
                });
            }
            else
            {
                CreatePlusOrReduceMultiple();
            }
            CreatOtherControl();
            ckCancel.IsChecked = KeyBoardTradeManager.KeyBoardOrderKeys.IsAutoCancel;
            ckCenter.IsChecked = KeyBoardTradeManager.KeyBoardOrderKeys.IsSetNewPriceCenter;
            ckTips.IsChecked = KeyBoardTradeManager.KeyBoardOrderKeys.IsShowKeyboardTips;
            // Removing before adding keeps exactly one subscription per box when InitControl runs
            // again after a reset; without it each reset would add another handler, and one click
            // would save the config several times.
            ckCancel.Click -= CheckBox_Click;
            ckCenter.Click -= CheckBox_Click;
            ckTips.Click -= CheckBox_Click;
            ckCancel.Click += CheckBox_Click;
            ckCenter.Click += CheckBox_Click;
            ckTips.Click += CheckBox_Click;
        }

        private void CreatOtherControl()
        {
            // Looks up the saved key for each enum in _orderEnums order. For an enum with no saved
            // entry, a new OtherTradeBoardKey is passed, and OthersKeyControl adds it to
            // OtherTradeBoardKeys and saves the config.
            _orderEnums.ForEach(o=> {
                var item = KeyBoardTradeManager.KeyBoardOrderKeys.OtherTradeBoardKeys.Find(x=> { return x.KeyBoardOrderEnum.Equals(o); });
                if (item != null)
                {
                    CreateOtherTradeBoardKey(item);
                }
                else
                {
                    var keyboardInfo = new OtherTradeBoardKey() { KeyBoardOrderEnum = o };
                    CreateOtherTradeBoardKey(keyboardInfo);
                }
            });
        }

        private void CreateGroupMenu()
        {
            _rightMenu.Items.Add(CreateMenuItem(KeyBoardOrder.HandPlusOrReduce));
            _rightMenu.Items.Add(CreateMenuItem(KeyBoardOrder.SpecifiedQuantity));
            _rightMenu.Items.Add(CreateMenuItem(KeyBoardOrder.PlusOrReduceMultiple));

        }

          /// <summary>
          /// Tag keeps the enum value so the shared click handler can tell the three items apart;
          /// the header shows the enum's description.
          /// </summary>
          private MenuItem CreateMenuItem(KeyBoardOrder keyBoardOrderEnum)
        {
            MenuItem menuTheme = new MenuItem();
            menuTheme.Height = 32;
            menuTheme.Header = keyBoardOrderEnum.GetDescription();
            menuTheme.Tag = keyBoardOrderEnum;
            menuTheme.Click += MenuItemHandPlusOrReduce_Click;
            return menuTheme;
        }

        /// <summary>
        /// Passing null creates a blank row. Each row's delete event goes to
        /// BuySellControl_DeleteBuySellControl, which chooses the panel from the order type the row
        /// reports; the same pattern holds for the other list helpers below.
        /// </summary>
        private void CreatePurchaselimit(Purchaselimit purchaselimit = null)
        {
            BuySellControl buySellControl = new BuySellControl(KeyBoardOrder.LimitPurchase, purchaselimit);
            listLimitPurchase.Children.Add(buySellControl);
            buySellControl.DeleteBuySellControl += BuySellControl_DeleteBuySellControl;
        }

        private void CreateSellLimit(SellLimit sellLimit = null)
        {
            BuySellControl buySellControl = new BuySellControl(KeyBoardOrder.SellLimit, sellLimit);
            listSellLimit.Children.Add(buySellControl);
            buySellControl.DeleteBuySellControl += BuySellControl_DeleteBuySellControl;
        }

        private void CreateHandPlusOrReduce(HandPlusOrReduce handPlusOrReduce = null)
        {
            HandPlusOrReduceControl buySellControl = new HandPlusOrReduceControl(handPlusOrReduce);
            listHandPlusOrReduce.Children.Add(buySellControl);
            buySellControl.DeleteBuySellControl += BuySellControl_DeleteBuySellControl;
        }

        private void CreateSpecifiedQuantity(SpecifiedQuantity specifiedQuantity = null)
        {
            SpecifiedQuantityControl buySellControl = new SpecifiedQuantityControl(specifiedQuantity);
            listSpecifiedQuantity.Children.Add(buySellControl);
            buySellControl.DeleteBuySellControl += BuySellControl_DeleteBuySellControl;
        }

        /// <summary>
        /// Each other-key row is followed by a one-pixel Border drawn with brush L1 as a separator,
        /// so listOtherKey holds two children per key, twenty for the ten entries of _orderEnums.
        /// No delete handler is attached to these rows.
        /// </summary>
        private void CreateOtherTradeBoardKey(OtherTradeBoardKey otherTradeBoardKey = null)
        {
            OthersKeyControl buySellControl = new OthersKeyControl(otherTradeBoardKey);
            listOtherKey.Children.Add(buySellControl);
            Border border = new Border()
            {
                BorderThickness = new Thickness(1),
                Height = 1
            };
            border.SetBorderBrushKey(BrushKeys.L1);
            listOtherKey.Children.Add(border);
        }

        private void CreatePlusOrReduceMultiple(PlusOrReduceMultiple plusOrReduceMultiple = null)
        {
            PlusOrReduceMultipleControl buySellControl = new PlusOrReduceMultipleControl(plusOrReduceMultiple);
            listPlusOrReduceMultiple.Children.Add(buySellControl);
            buySellControl.DeleteBuySellControl += BuySellControl_DeleteBuySellControl;
        }
        private void MenuItemHandPlusOrReduce_Click(object sender, RoutedEventArgs e)
        {
            // The Tag round-trips through the enum name: an item tagged
            // KeyBoardOrder.SpecifiedQuantity yields "SpecifiedQuantity", TryParse turns that back
            // into the value, and a blank SpecifiedQuantity row is appended. A null Tag or a name
            // that does not parse does nothing.
            string keyBoardOrderEnum = (sender as MenuItem).Tag?.ToString();
            if (keyBoardOrderEnum != null && Enum.TryParse(keyBoardOrderEnum, out KeyBoardOrder result))
            {
                // All three menu choices open the exHand expander before the row is added, so the
                // new row is visible.
                exHand.IsExpanded = true;
                switch (result)
                {
                    case KeyBoardOrder.HandPlusOrReduce:
                        CreateHandPlusOrReduce();
                        break;
                    case KeyBoardOrder.SpecifiedQuantity:
                        CreateSpecifiedQuantity();
                        break;
                    case KeyBoardOrder.PlusOrReduceMultiple:
                        CreatePlusOrReduceMultiple();
                        break;
                    default:
                        break;
                }
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The Tag names the config flag each box controls; IsChecked is a nullable bool, and
            // null is stored as false.
            var checkBox = sender as CheckBox;
            switch (checkBox.Tag.ToString())
            {
                case "IsAutoCancel":
                    KeyBoardTradeManager.KeyBoardOrderKeys.IsAutoCancel = checkBox.IsChecked.GetValueOrDefault();
                    // Only the auto-cancel box reports usage: event 320 when checked and 321 when
                    // unchecked, with text that depends on whether CompanyCollection.IsMoNi holds
                    // for the main broker account.
                    if (CompanyCollection.IsMoNi(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()))
                    {
                        if (KeyBoardTradeManager.KeyBoardOrderKeys.IsAutoCancel) {
                            CbasCenter.SendCbas(320, FKeyInput.key_shortcuts, FMouseInput.None, new string[2] { "模拟交易勾选了自动撤同向单", "键盘下单交易设置" });
                        } else {
                            CbasCenter.SendCbas(321, FKeyInput.key_shortcuts, FMouseInput.None, new string[2] { "模拟交易取消勾选了自动撤同向单", "键盘下单交易设置" });
                        }
                    }
                    else
                    {
                        if (KeyBoardTradeManager.KeyBoardOrderKeys.IsAutoCancel) {
                            CbasCenter.SendCbas(320, FKeyInput.key_shortcuts, FMouseInput.None, new string[2] { "实盘交易勾选了自动撤同向单", "键盘下单交易设置" });
                        } else {
                            CbasCenter.SendCbas(321, FKeyInput.key_shortcuts, FMouseInput.None, new string[2] { "实盘交易取消勾选了自动撤同向单", "键盘下单交易设置" });
                        }
                    }
                    break;
                case "IsSetNewPriceCenter":
                    KeyBoardTradeManager.KeyBoardOrderKeys.IsSetNewPriceCenter = checkBox.IsChecked.GetValueOrDefault();
                    break;
                case "IsShowKeyboardTips":
                    KeyBoardTradeManager.KeyBoardOrderKeys.IsShowKeyboardTips = checkBox.IsChecked.GetValueOrDefault();
                    break;

            }
           
            // Saved after every click, including one whose Tag matches no case.
            KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();
        }
        private void BuySellControl_DeleteBuySellControl(UserControl userControl, KeyBoardOrder keyBoardOrderEnum)
        {
            // Chooses the panel from the order type reported by the row. The Contains check makes
            // a repeated or stray event a no-op, and types without a case are ignored.
            switch (keyBoardOrderEnum)
            {
                default:
                    break;
                case KeyBoardOrder.LimitPurchase:
                    if (listLimitPurchase.Children.Contains(userControl))
                    {
                        listLimitPurchase.Children.Remove(userControl);
                    }
                    break;
                case KeyBoardOrder.SellLimit:
                    if (listSellLimit.Children.Contains(userControl))
                    {
                        listSellLimit.Children.Remove(userControl);
                    }
                    break;
                case KeyBoardOrder.HandPlusOrReduce:
                    if (listHandPlusOrReduce.Children.Contains(userControl))
                    {
                        listHandPlusOrReduce.Children.Remove(userControl);
                    }
                    break;
                case KeyBoardOrder.SpecifiedQuantity:
                    if (listSpecifiedQuantity.Children.Contains(userControl))
                    {
                        listSpecifiedQuantity.Children.Remove(userControl);
                    }
                    break;
                case KeyBoardOrder.PlusOrReduceMultiple:
                    if (listPlusOrReduceMultiple.Children.Contains(userControl))
                    {
                        listPlusOrReduceMultiple.Children.Remove(userControl);
                    }
                    break;
            }
        }


        /// <summary>
        /// Only the LimitPurchase and SellLimit tags are handled here; the section's expander is
        /// opened before a blank row is appended.
        /// </summary>
        private void btnAddTradeOrderKey_Click(object sender, RoutedEventArgs e)
        {
            string keyBoardOrderEnum = (sender as Button).Tag?.ToString();
            if (keyBoardOrderEnum != null && Enum.TryParse(keyBoardOrderEnum, out KeyBoardOrder result))
            {
                switch (result)
                {
                    case KeyBoardOrder.LimitPurchase:
                        exLimitPurchase.IsExpanded = true;
                        CreatePurchaselimit();
                        break;
                    case KeyBoardOrder.SellLimit:
                        exSellLimit.IsExpanded = true;
                        CreateSellLimit();
                        break;
                    default:
                        break;
                }
            }
            // Marks the click handled even when the Tag was not recognised, so the routed Click
            // does not travel further up the element tree.
            e.Handled = true;
        }

        private void BtnHand_Click(object sender, RoutedEventArgs e)
        {
            // The menu opens with the placement set in the constructor, below BtnHand.
            _rightMenu.IsOpen = true;
        }

        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            DialogWindowViewModel dialogWindowViewModel = new DialogWindowViewModel() { ContentText = "确认重置并清空所有快捷键设置？" };
            dialogWindowViewModel.LeftButtonText = "确认重置";
            dialogWindowViewModel.Title = "恢复默认";
            DialogWindow dialogWindow = new DialogWindow(DialogWindowType.Confirm, dialogWindowViewModel);
            dialogWindow.ShowDialog();
            // Closing the dialog any way other than the left confirm button leaves the settings
            // untouched.
            if (dialogWindow.DialogResult != StandardDialogResult.LeftOk) {
                return;
            }
            // Panels are cleared before InitControl runs again because it only appends; without
            // this every row would appear twice.
            listLimitPurchase.Children.Clear();
            listSellLimit.Children.Clear();
            listHandPlusOrReduce.Children.Clear();
            listSpecifiedQuantity.Children.Clear();
            listPlusOrReduceMultiple.Children.Clear();
            listOtherKey.Children.Clear();
            KeyBoardTradeManager.ResetConfig();
            InitControl();
        }
    }
}
