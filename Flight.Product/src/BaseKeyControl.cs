/*
 * Base class for key-binding editor controls. It turns a pressed key into a text label and checks
 * that label against every key already configured in the shared KeyBoardTradeManager lists. It
 * then shows or hides a conflict tip on the input box. Subclasses set _keyBoardOrderEnum, and an
 * owner can call SetParentKeyboardConfig so that a key equal to the one already stored for this
 * entry is not flagged as a conflict. DeleteKeyInputControl raises DeleteBuySellControl with this
 * control and its order kind so the owner can remove it.
 */
using Flight.Sdk;
using Flight.Sdk.Business;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using Jalsavan.Sdk;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace Flight.Product
{
    public abstract class BaseKeyControl : UserControl
    {
        /// <summary>
        /// Entry whose stored key is exempt from the conflict tip in TxtKey_PreviewKeyDown; while
        /// it is null the ?. access yields null, no label equals it, and every new key goes through
        /// the repeat check.
        /// </summary>
        private KeyboardConfig _keyboardConfig;
        public event Action<BaseKeyControl, KeyBoardOrder> DeleteBuySellControl;

        /// <summary>
        /// Set by subclasses; it decides which kind of order entry the control edits and is passed
        /// along with the delete event.
        /// </summary>
        protected KeyBoardOrder _keyBoardOrderEnum;  

        public void SetParentKeyboardConfig(KeyboardConfig keyboardConfig)
        {
            _keyboardConfig = keyboardConfig;
        }

        public void DeleteKeyInputControl()
        {
            DeleteBuySellControl?.Invoke(this, _keyBoardOrderEnum);
        }
        /// <summary>
        /// 按键预览处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void TxtKey_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var textBox = sender as KeyBoardInputTextBox;
            if (textBox == null)
                return;

            // Backspace clears the binding and returns before e.Handled is set.
            if (e.Key == Key.Back)
            {
                textBox.Text = string.Empty;
                return;
            }

            string text;
            if (this.GetInputString(e.Key, out text))
            {
                // The tip is reconsidered only when the label differs from both the box's current
                // text and the stored key; otherwise the tip keeps whatever state it had.
                if (!text.Equals(textBox.Text))
                {
                    //如果不是买卖下单本身他原来的InputKey，判断组合键有没有其他键占用，如果占用右键提示，没有占用就允许设置
                    if (!text.Equals(_keyboardConfig?.Key))
                    {
                        if (!IsKeyRepeat(text))
                        {
                            //如果无重复，关闭弹框
                            textBox.CloseOrOpenTips(false);
                        }
                        else
                        {
                            //如果有重复，打开弹框
                            textBox.CloseOrOpenTips(true);
                        }
                    }
                }

                textBox.Text = text;
                textBox.SelectAll();
            }

            // Every key is marked handled, mapped or not, so it does not reach the text box's own
            // typing; an unmapped key changes nothing at all.
            e.Handled = true;
        }

        /// <summary>
        /// 根据按键得到按键key的文本信息
        /// </summary>
        /// <param name="key"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public bool GetInputString(Key key, out string text)
        {
            // Keys absent from HotKeyDictionaries.KeyBoardTradeDic yield an empty string and
            // false, which makes TxtKey_PreviewKeyDown leave the box untouched.
            if (HotKeyDictionaries.KeyBoardTradeDic.ContainsKey(key))
            {
                text = HotKeyDictionaries.KeyBoardTradeDic[key];
                return true;
            }

            text = string.Empty;
            return false;
        }

        /// <summary>
        /// 判断组合键有没有被其他项使用
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool IsKeyRepeat(string key)
        {
            //需要判断 模块设置的按键配置是否有相同的 买
            if (KeyBoardTradeManager.KeyBoardOrderKeys.Purchaselimits.Find(o => !string.IsNullOrWhiteSpace(o.Key) && o.Key.Equals(key)) != null ||
                //需要判断 模块设置的按键配置是否有相同的 卖
                KeyBoardTradeManager.KeyBoardOrderKeys.SellLimits.Find(o => !string.IsNullOrWhiteSpace(o.Key) && o.Key.Equals(key)) != null ||
                //设置手数加减 的按键配置是否有相同的 
                KeyBoardTradeManager.KeyBoardOrderKeys.HandPlusOrReduces.Find(o => !string.IsNullOrWhiteSpace(o.Key) && o.Key.Equals(key)) != null ||
                //设置指定数量 的按键配置是否有相同的 
                KeyBoardTradeManager.KeyBoardOrderKeys.SpecifiedQuantitys.Find(o => !string.IsNullOrWhiteSpace(o.Key) && o.Key.Equals(key)) != null ||
                //设置倍数数量加减 的按键配置是否有相同的 
                KeyBoardTradeManager.KeyBoardOrderKeys.PlusOrReduceMultiples.Find(o => !string.IsNullOrWhiteSpace(o.Key) && o.Key.Equals(key)) != null ||
                //判断其他配置项的按键是否与其他设置相同
                KeyBoardTradeManager.KeyBoardOrderKeys.OtherTradeBoardKeys.Find(o => !string.IsNullOrWhiteSpace(o.Key) && o.Key.Equals(key)) != null)
            {
                // Reached when any of Purchaselimits, SellLimits, HandPlusOrReduces,
                // SpecifiedQuantitys, PlusOrReduceMultiples or OtherTradeBoardKeys holds an entry
                // whose non-blank Key equals the given text exactly. Entries with blank keys are
                // skipped, so an empty string is never reported as a repeat.
                return true;
            }

            return false;
        }

    }
}
