/*
 * Holds the title, body text, two button captions and check-box visibility that a dialog binds to.
 * Each setter stores its value and raises PropertyChanged so that bound controls refresh.
 */
using System.ComponentModel;
using System.Windows;

namespace Privotec.UI.StandardWindows
{
    /// <summary>
    /// The texts of a DialogWindow, and whether its "don't ask again" check box shows.
    /// </summary>
    public class DialogWindowViewModel : INotifyPropertyChanged
    {
        private string title = string.Empty;
        private string contentText = string.Empty;
        /// <summary>
        /// The left and right captions start from fixed texts until a caller replaces them.
        /// </summary>
        private string leftButtonText = "确定";
        private string rightButtonText = "取消";
        /// <summary>
        /// The check box starts collapsed, so a dialog shows it only when a caller makes it
        /// visible.
        /// </summary>
        private Visibility checkBoxVisibility = Visibility.Collapsed;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title { get => title; set => Set(ref title, value, nameof(Title)); }

        public string ContentText { get => contentText; set => Set(ref contentText, value, nameof(ContentText)); }

        public string LeftButtonText { get => leftButtonText; set => Set(ref leftButtonText, value, nameof(LeftButtonText)); }

        public string RightButtonText { get => rightButtonText; set => Set(ref rightButtonText, value, nameof(RightButtonText)); }

        public Visibility CheckBoxVisibility { get => checkBoxVisibility; set => Set(ref checkBoxVisibility, value, nameof(CheckBoxVisibility)); }

        private void Set<T>(ref T field, T value, string name)
        {
            // The value is assigned and announced on every set, even when it is unchanged, so
            // listeners can get repeated notifications.
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
