using System.ComponentModel;
using System.Windows;

namespace Product.Base
{
    /// <summary>
    /// One widget of the layout page's tool bar: its name and widget key, whether it is a trade
    /// widget and needs a contract search, its starting and least size, and its icon. Opacity and
    /// the notice mark follow a drag and the first-use tip.
    /// </summary>
    public class DiyToolWidgetItem : INotifyPropertyChanged
    {
        private string _url;
        private double _opacity = 1;
        private Visibility _noticeVisibility = Visibility.Hidden;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }
        public string WidgetKeys { get; set; }
        public bool IsTradeWidget { get; set; }
        public bool NeedSearchContact { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double MinWidth { get; set; }
        public double MinHeight { get; set; }

        public string Url
        {
            get => _url;
            set { _url = value; OnPropertyChanged(nameof(Url)); }
        }

        public double Opacity
        {
            get => _opacity;
            set { _opacity = value; OnPropertyChanged(nameof(Opacity)); }
        }

        public Visibility NoticeVisibility
        {
            get => _noticeVisibility;
            set { _noticeVisibility = value; OnPropertyChanged(nameof(NoticeVisibility)); }
        }

        private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
