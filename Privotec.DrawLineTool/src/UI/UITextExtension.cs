/*
 * Binds control text, tooltips and headers to resource keys with SetResourceReference, so the
 * displayed text follows whatever the resource dictionaries hold under each key. Every helper
 * leaves the control unchanged and returns false for a null or empty key, and returns true
 * otherwise.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UI
{
    public static class UiTextExtension
    {
        /// <summary>
        /// privotec top tag label初始化方法，区分与一般label的差异化设置
        /// </summary>
        /// <param name="key"></param>
        public static Label make_privotec_top_tag_label(string key)
        {
            // Horizontal padding of 7 and none vertically. The font size follows the Smaller key
            // dynamically, so SetFontSize resizes the label.
            Label label = new Label() { Padding = new Thickness(7, 0, 7, 0) };
            label.SetResourceReference(Control.FontSizeProperty, FontKeys.Smaller);
            // Label is a ContentControl, so this calls the ContentControl overload, which passes
            // the key to SetContentKey.
            label.set_ui_text(key);
            return label;
        }
        /// <summary>
        /// 通过资源文件设置ui控件文字，支持乱数变更
        /// </summary>
        /// <param name="tb"></param>
        /// <param name="key"></param>
        public static bool set_ui_text(this TextBlock tb, string key)
        {
            if (!string.IsNullOrEmpty(key)) {
                // This is a dynamic reference: until the key exists in resources, the text keeps
                // its default value.
                tb.SetResourceReference(TextBlock.TextProperty, key);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same pattern for the ToolTip property of any FrameworkElement.
        /// </summary>
        public static bool set_text_tooltip(this FrameworkElement fe, string key)
        {
            if (!string.IsNullOrEmpty(key)) {
                fe.SetResourceReference(FrameworkElement.ToolTipProperty, key);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置文本显示
        /// </summary>
        /// <param name="cc"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool set_ui_text(this ContentControl cc, string key)
        {
            if (!string.IsNullOrEmpty(key)) {
                cc.SetContentKey(key);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置Header
        /// </summary>
        /// <param name="hcc"></param>
        /// <param name="key"></param>
        public static bool set_header_text(this HeaderedContentControl hcc, string key)
        {
            if (!string.IsNullOrEmpty(key)) {
                hcc.SetResourceReference(HeaderedContentControl.HeaderProperty, key);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置Header
        /// </summary>
        /// <param name="hcc"></param>
        /// <param name="key"></param>
        public static bool set_header_text(this HeaderedItemsControl hcc, string key)
        {
            if (!string.IsNullOrEmpty(key)) {
                hcc.SetResourceReference(HeaderedItemsControl.HeaderProperty, key);
                return true;
            }
            return false;
        }
    }
}
