/*
 * Editor row for one buy or sell keyboard order. Depending on which constructor runs, it wraps a
 * Purchaselimit or a SellLimit, shows its open/close mode, order type and key, and registers the
 * object in the matching list of KeyBoardTradeManager.KeyBoardOrderKeys. Every change made through
 * the combo boxes or the key box is written back to that object and persisted with
 * SaveKeyBoardOrderKeysConfig. Throughout, whether _keyBoardOrderEnum is LimitPurchase decides
 * which of the two objects is used. Clicking the delete icon removes the object from its list,
 * saves, and raises the base class's delete event.
 */
using Flight.Sdk;
using Flight.Sdk.Business;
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
using System.Windows.Input;

namespace Flight.Product
{
    /// <summary>
    /// BuySellControl.xaml 的交互逻辑
    /// </summary>
    public partial class BuySellControl : BaseKeyControl
    {
        /// <summary>
        /// Both fields start as fresh instances, so the side not handed to a constructor is not
        /// null when the handlers read its Key.
        /// </summary>
        private Purchaselimit _purchaselimit = new Purchaselimit();
        private SellLimit _sellLimit = new SellLimit();

        /// <summary>
        /// 买构造
        /// </summary>
        /// <param name="keyBoardOrderEnum"></param>
        /// <param name="purchaselimit"></param>
        public BuySellControl(KeyBoardOrder keyBoardOrderEnum, Purchaselimit purchaselimit)
        {
            this.InitializeComponent();
            this._keyBoardOrderEnum = keyBoardOrderEnum;
            // A null argument keeps the fresh default object, which AddConfig then adds to the
            // list as a new entry.
            if (purchaselimit != null)
            {
                this._purchaselimit = purchaselimit;
            }
            // SelectedValue is set from the enum's integer value before Init attaches the
            // SelectionChanged handlers, so filling in the initial values neither writes back nor
            // saves.
            this.OpenCloseComboBox.SelectedValue = Convert.ToInt32(_purchaselimit.OpenOrCloseEnum);
            this.keyBoarOrderTypeComboBox.SelectedValue = Convert.ToInt32(_purchaselimit.OrderTypeEnum);

            this.txtKey.Text = _purchaselimit.Key;
            this.Init();

            // Waits for Loaded so the inner box is part of the displayed tree when it is given
            // keyboard focus.
            this.Loaded += BuySellControl_Loaded;
        }

        private void BuySellControl_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(txtKey.KeyBoardInputTextBox);
        }

        /// <summary>
        /// 卖构造
        /// </summary>
        /// <param name="keyBoardOrderEnum"></param>
        /// <param name="sellLimit"></param>
        public BuySellControl(KeyBoardOrder keyBoardOrderEnum, SellLimit sellLimit)
        {
            this.InitializeComponent();
            this._keyBoardOrderEnum = keyBoardOrderEnum;
            // Same setup as the buy constructor, applied to the SellLimit object.
            if (sellLimit != null)
            {
                this._sellLimit = sellLimit;
            }
            this.OpenCloseComboBox.SelectedValue = Convert.ToInt32(_sellLimit.OpenOrCloseEnum);
            this.keyBoarOrderTypeComboBox.SelectedValue = Convert.ToInt32(_sellLimit.OrderTypeEnum);
            this.txtKey.Text = _sellLimit.Key;
            this.Init();

            this.Loaded += BuySellControl_Loaded;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            //设置当前文本框不达到输入中文的状态
            InputMethod.SetIsInputMethodEnabled(this.txtKey, false);
            this.OpenCloseComboBox.SelectionChanged += OpenCloseComboBox_SelectionChanged;
            this.keyBoarOrderTypeComboBox.SelectionChanged += keyBoarOrderTypeComboBox_SelectionChanged;
            // The key handlers go on the inner KeyBoardInputTextBox, the element that receives the
            // keystrokes, not on the txtKey wrapper.
            this.txtKey.KeyBoardInputTextBox.PreviewKeyDown += TxtKey_PreviewKeyDown;
            this.txtKey.KeyBoardInputTextBox.LostKeyboardFocus += TxtKey_LostKeyboardFocus;
            this.txtKey.KeyBoardInputTextBox.TipMessage = "键值冲突,请重新设置";
            this.txtKey.SetMarkContent("请输入键值");
            // AddConfig changes no control values, so the handlers attached just above do not fire
            // during setup.
            this.AddConfig();
            //两个问号
            this.iconQuestion.Visibility = this._keyBoardOrderEnum == KeyBoardOrder.LimitPurchase ? this._purchaselimit.OpenOrCloseEnum == OpenOrClose.PartOpen ? Visibility.Visible : Visibility.Hidden : this._sellLimit.OpenOrCloseEnum == OpenOrClose.PartOpen ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// 失去键盘焦点监听，判断做的重复按键检测
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtKey_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Leaving the box is the point at which a typed key is committed. If the text equals
            // the current buy or sell key, nothing is saved. A key that IsKeyRepeat finds in any
            // list is cleared, and the result, possibly empty, becomes the entry's Key. For
            // example, pressing a key already used by another sell entry leaves the box empty,
            // stores an empty Key and saves.
            var textBox = sender as TextBox;

            //如果文本框中内容于买单或者卖单内容一样，不需要判断，直接return
            if (textBox.Text.Equals(_purchaselimit.Key) || textBox.Text.Equals(_sellLimit.Key))
            {
                return;
            }

            //验证按键是否重复
            if (IsKeyRepeat(textBox.Text))
            {
                textBox.Text = string.Empty;
            }
            //设置相应属性值
            if (this._keyBoardOrderEnum == KeyBoardOrder.LimitPurchase)
            {
                _purchaselimit.Key = textBox.Text;
            }
            else
            {
                _sellLimit.Key = textBox.Text;
            }

            //保存配置
            KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();

        }

        /// <summary>
        /// 预览快捷键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtKey_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Same flow as the base handler, except that the exempt key is this row's own buy or
            // sell Key and the tip is toggled on txtKey's inner box rather than on the sender.
            var textBox = sender as TextBox;
            if (e.Key == Key.Back)
            {
                textBox.Text = string.Empty;
                return;
            }

            string text;
            if (this.GetInputString(e.Key, out text))
            {
                if (!text.Equals(textBox.Text))
                {
                    //如果不是买卖下单本身他原来的InputKey，判断组合键有没有其他键占用，如果占用右键提示，没有占用就允许设置
                    if (!text.Equals(_keyBoardOrderEnum == KeyBoardOrder.LimitPurchase ? _purchaselimit.Key : _sellLimit.Key))
                    {
                        if (!IsKeyRepeat(text))
                        {
                            //如果无重复，关闭弹框
                            txtKey.KeyBoardInputTextBox.CloseOrOpenTips(false);
                        }
                        else
                        {
                            //如果有重复，打开弹框
                            txtKey.KeyBoardInputTextBox.CloseOrOpenTips(true);
                        }
                    }
                }

                textBox.Text = text;
                textBox.SelectAll();
            }

            e.Handled = true;

        }

        /// <summary>
        /// 开仓平仓选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenCloseComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cb = sender as ComboBox;

            // SelectedValue was initialised from the enum's integer value, so ToString yields a
            // digit string such as "1", which Enum.Parse maps to the OpenOrClose member with that
            // value.
            OpenOrClose openOrClose = (OpenOrClose)Enum.Parse(typeof(OpenOrClose), cb.SelectedValue?.ToString());
            if (this._keyBoardOrderEnum == KeyBoardOrder.LimitPurchase)
            {
                _purchaselimit.OpenOrCloseEnum = openOrClose;
            }
            else
            {
                _sellLimit.OpenOrCloseEnum = openOrClose;
            }
            // The question icon follows the newly chosen mode with the same rule Init applies to
            // the initial state: it is visible only for PartOpen.
            this.iconQuestion.Visibility = openOrClose == OpenOrClose.PartOpen ? Visibility.Visible : Visibility.Hidden;

            //保存配置
            KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();
        }

        /// <summary>
        /// 买卖类型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void keyBoarOrderTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cb = sender as ComboBox;
            if (this._keyBoardOrderEnum == KeyBoardOrder.LimitPurchase)
            {
                // Parsed the same way as the open/close value, stored on the side chosen by
                // _keyBoardOrderEnum, then saved.
                _purchaselimit.OrderTypeEnum = (KeyBoardOrderType)Enum.Parse(typeof(KeyBoardOrderType), cb.SelectedValue.ToString());
            }
            else
            {
                _sellLimit.OrderTypeEnum = (KeyBoardOrderType)Enum.Parse(typeof(KeyBoardOrderType), cb.SelectedValue.ToString());
            }

            //保存配置
            KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();
        }

        /// <summary>
        /// 添加买卖托姐配置
        /// </summary>
        private void AddConfig()
        {
            // The Contains check keeps an object that is already in the list, such as one passed
            // to the constructor from it, from being added twice; only a newly added entry
            // triggers a save.
            if (this._keyBoardOrderEnum == KeyBoardOrder.LimitPurchase)
            {
                if (!KeyBoardTradeManager.KeyBoardOrderKeys.Purchaselimits.Contains(_purchaselimit))
                {
                    //保存买卖托按键配置
                    KeyBoardTradeManager.KeyBoardOrderKeys.Purchaselimits.Add(_purchaselimit);//添加买卖托配置
                    KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();//保存配置
                }
            }
            else
            {
                if (!KeyBoardTradeManager.KeyBoardOrderKeys.SellLimits.Contains(_sellLimit))
                {
                    KeyBoardTradeManager.KeyBoardOrderKeys.SellLimits.Add(_sellLimit);//添加买卖托配置
                    KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();//保存配置
                }
            }
        }

        /// <summary>
        /// Removes this row's object from its list if present, saves in either case, then raises
        /// DeleteBuySellControl through the base class so the owner can drop the control.
        /// </summary>
        private void iconDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //买托
            if (this._keyBoardOrderEnum == KeyBoardOrder.LimitPurchase)
            {
                //在买托中是否有该买卖托配置，如果有，移除该买托配置
                if (KeyBoardTradeManager.KeyBoardOrderKeys.Purchaselimits.Contains(_purchaselimit))
                {
                    KeyBoardTradeManager.KeyBoardOrderKeys.Purchaselimits.Remove(_purchaselimit);
                }
            }
            else
            {
                if (KeyBoardTradeManager.KeyBoardOrderKeys.SellLimits.Contains(_sellLimit))
                {
                    KeyBoardTradeManager.KeyBoardOrderKeys.SellLimits.Remove(_sellLimit);
                }
            }
            //保存配置
            KeyBoardTradeManager.SaveKeyBoardOrderKeysConfig();
            base.DeleteKeyInputControl();
        }
    }
}
