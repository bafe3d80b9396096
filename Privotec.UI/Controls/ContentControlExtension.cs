using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Theme resource keys set on a content control (button, label, window...).
    /// </summary>
    public static class ContentControlExtension
    {
        public static void SetForegroundKey(this ContentControl contentControl, string foregroundKey)
        {
            contentControl.SetResourceReference(Control.ForegroundProperty, foregroundKey);
        }

        public static void SetBackgroundKey(this ContentControl contentControl, string backgroundKey)
        {
            contentControl.SetResourceReference(Control.BackgroundProperty, backgroundKey);
        }

        public static void SetBorderBrushKey(this ContentControl contentControl, string borderBrushKey)
        {
            contentControl.SetResourceReference(Control.BorderBrushProperty, borderBrushKey);
        }

        /// <summary>
        /// The content is the (string) resource <paramref name="contentKey"/>.
        /// </summary>
        public static void SetContentKey(this ContentControl contentControl, string contentKey)
        {
            contentControl.SetResourceReference(ContentControl.ContentProperty, contentKey);
        }
    }
}
