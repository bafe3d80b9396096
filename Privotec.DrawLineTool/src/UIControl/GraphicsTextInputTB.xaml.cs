/*
 * A TextBox that exposes a placeholder string and a text size as change-notifying properties, and
 * makes itself its own data context so its XAML can bind to them.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UIControl
{
    /// <summary>
    /// GraphicsTextInputTB.xaml 的交互逻辑
    /// </summary>
    public partial class GraphicsTextInputTB : TextBox , INotifyPropertyChanged
    {
        string _backgroundText = "请输入文字";
        public string BackgroundText
        {
            set
            {
                _backgroundText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BackgroundText"));
            }
            get
            {
                return _backgroundText;
            }
        }

        double _textSize;
        public double TextSize
        {
            set
            {
                _textSize = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TextSize"));
            }
            get
            {
                return _textSize;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public GraphicsTextInputTB()
        {
            this.InitializeComponent();
            // Bindings declared without an explicit source resolve against this instance, so
            // updates to BackgroundText and TextSize reach the template through PropertyChanged.
            this.DataContext = this;
        }

    }
}
