/*
 * Builds BlurryUserControl instances with one fixed blur setup: a background brush key made from
 * F3 at Opacity7, magnification 0.25 and blur radius 5. MakeBlurry wraps a given element as the
 * control's content. MakeBlurryLayer returns an empty layer whose content the caller supplies.
 */
using System.Windows;
using System.Windows.Controls;
using Privotec.UI;
using Privotec.UI.Controls;

namespace Privotec.BusinessModule;

public static class BlurryExtension
    {
        /// <summary>
        /// 使指定元素获得模糊效果
        /// </summary>
        /// <param name="element">将要模糊化的元素</param>
        /// <param name="groundContainer">背景容器([null])则为主窗口</param>
        /// <returns>返回模糊化后的BlurryUserControl</returns>
        public static BlurryUserControl MakeBlurry(this UIElement element, UIElement groundContainer = null)
        {
            var container = new BlurryUserControl();
            container.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            // A null container falls back to the main window object itself.
            if (groundContainer == null)
                groundContainer = Application.Current.MainWindow;
            container.BlurContainer = groundContainer;
            container.Magnification = 0.25;
            container.BlurRadius = 5;
            container.Content = element;
            return container;
        }

        /// <summary>
        /// 根据不同父元素获取模糊效果
        /// </summary>
        public static BlurryUserControl MakeBlurryLayer(this UIElement groundContainer)
        {
            // Same settings as MakeBlurry, but no Content is set, and the element this is called
            // on becomes the blur container rather than the content.
            var container = new BlurryUserControl();
            container.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            // Here the fallback is the main window's content rather than the window itself, and
            // this throws if MainWindow is null.
            if (groundContainer == null)
                groundContainer = Application.Current.MainWindow.Content as UIElement;
            container.BlurContainer = groundContainer;
            container.Magnification = 0.25;
            container.BlurRadius = 5;
            return container;
        }

    }
