/*
 * Keeps one lazily created window that shows a time and a price text beside a screen position.
 * Callers get it through GetInstance, fill it with SetValue, then move and show it. Hiding only
 * hides it, so the same instance is reused on the next show.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UIControl
{
    public partial class AnchorPointValueWindow : Window
    {
        private static AnchorPointValueWindow _instance;

        public static AnchorPointValueWindow GetInstance()
        {
            if (_instance == null)
            {
                _instance = new AnchorPointValueWindow();
            }
            return _instance;
        }

        private AnchorPointValueWindow()
        {
            InitializeComponent();
        }

        public void SetValue(string time, string price)
        {
            _instance.TimeValueTBK.Text = time;
            _instance.PriceValueTBK.Text = price;
        }

        public void ShowPointValueWindow(double left, double top)
        {
            // Shifted 10 units right so the window sits beside the given point instead of exactly
            // on it.
            _instance.Left = left + 10;
            _instance.Top = top; 
            if (!_instance.IsVisible)
            {
                _instance.Show();
            }
        }
        public void HidePointValueWindow()
        {
            if (_instance != null && _instance.IsVisible)
            {
                _instance.Hide();
            }
        }
    }
}
