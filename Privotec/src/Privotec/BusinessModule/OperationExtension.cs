/*
 * Creates and closes the small fixed-size dialog that hosts an OperationAccessWindowContent.
 * Before making a new one, CreateAppAccessWindow closes every open window named AppAccess and
 * first cancels the permission request of the content inside it. After each call only the newly
 * created dialog carries that name.
 */
using Privotec.UI.Controls;
using System.Windows;
using Privotec.Sdk;

namespace Privotec.BusinessModule
{
    public static class OperationExtension
    {
        public static PrivotecWindow CreateAppAccessWindow(this OperationAccessWindowContent content, string titleKey)
        {
            //关闭状态下，所有的APPS窗口。
            foreach (var window in Application.Current.Windows)
            {
                PrivotecWindow item = window as PrivotecWindow;
                if (item != null)
                {
                    if (item.Name == "AppAccess")
                    {
                        // The request started by that content is cancelled before its window is
                        // closed.
                        var wc = ((PrivotecWindow)window).Content as OperationAccessWindowContent;
                        if (wc != null)
                        {
                            wc.CancelRequest();
                        }
                        item.Close();
                    }
                }
            }
            // Named AppAccess so the loop in the next call can find and close it. The window is
            // owned by the main window and cannot be resized.
            PrivotecWindow result = new PrivotecWindow(false, false)
            {
                Height = 173d,
                Width = 457,
                Owner = System.Windows.Application.Current.MainWindow,
                ResizeMode = ResizeMode.NoResize,//不可随意调节大小
                BorderThickness = new Thickness(1d),
                Name = "AppAccess",
            };
            result.SetShowInTaskbar(false);
            result.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            result.EnableEscapeQuit();
            result.Content = content;
            result.HideMaxAndMinBtn();
            result.SetTitleContentByKey(titleKey);



            return result;
        }

        /// <summary>
        /// This closes only when the content sits directly in a PrivotecWindow; otherwise it does
        /// nothing.
        /// </summary>
        public static void CloseWindow(this OperationAccessWindowContent content)
        {
            PrivotecWindow parent = content.Parent as PrivotecWindow;
            if (parent != null)
            {
                parent.Close();
            }
        }

    }
}
