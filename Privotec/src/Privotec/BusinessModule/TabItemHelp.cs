/*
 * Builds a tab item whose header and font size follow dynamic resources and whose width is sized
 * from the header text's measured width. Content is set only when it is non-null.
 */
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Privotec.BusinessModule
{
    public static class TabItemHelp
    {
        public static TabItem MakeTemp(string header_name_key, object content, WidgetContainer container)
        {
            TabItem tabItemInfo = new TabItem() { Header = string.Empty, Padding = new Thickness(5.0, 1, 5.0, 2) };
            tabItemInfo.SetResourceReference(Control.FontSizeProperty, FontKeys.Small);
            if (!string.IsNullOrEmpty(header_name_key))
            {
                tabItemInfo.SetResourceReference(HeaderedContentControl.HeaderProperty, header_name_key);
                string strKey = tabItemInfo.FindResource(header_name_key) as string;
                // Width is bounded by measured text plus the 5 + 5 padding: at most the header
                // text's width, and at least the width of "国国", so very short headers stay two
                // wide characters across.
                tabItemInfo.MaxWidth =  Fonts.MakeFormattedText(strKey, Brushes.Black, Fonts.Small).Width + tabItemInfo.Padding.Left + tabItemInfo.Padding.Right;
                tabItemInfo.MinWidth = Fonts.MakeFormattedText("国国", Brushes.Black, Fonts.Small).Width + tabItemInfo.Padding.Left + tabItemInfo.Padding.Right;
            }

            if (content != null)
            {
                tabItemInfo.Content = content;
            }
            return tabItemInfo;
        }
    }
}
