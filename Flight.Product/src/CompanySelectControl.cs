/*
 * Shows the selected broker counter as a clickable button and lets the user change it through a
 * modal CompanySelectWindow. The constructor looks up the company and counter matching the given
 * ids in CompanyCollection.Companies and exposes them through CurrentCompany and CurrentCounter. A
 * choice confirmed in the dialog replaces both of these and the button text. Clicking the button
 * or pressing the mouse on the surrounding border opens the same dialog.
 */
using Flight.BusinessModule;
using Flight.Base;
using Flight.Sdk.Business;
using Privotec.Interface;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Jalsavan.Sdk;

namespace Flight.Product
{
    public class CompanySelectControl : Border
    {
        Button _button;
        public ICompany CurrentCompany;
        public Counter CurrentCounter;
        string _companyId;
        public CompanySelectControl(string companyId, int counterid)
        {
            // Content starts as an empty string, but SetLastLoginInfo overwrites it and leaves it
            // null when no matching counter exists.
            _button = new Button() { Content = "", FontSize = 13, Tag = SmartTradeType.Spread, HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, Margin = new System.Windows.Thickness(0, 0, 0, 0), VerticalAlignment = VerticalAlignment.Stretch };
            _companyId = companyId;
            // _companyId and _counterId are set only here, so the dialog is opened with these
            // constructor ids even after another counter has been confirmed.
            _counterId = counterid;
            InitControl();
            SetLastLoginInfo();
            Loaded += CompanySelectControl_Loaded;
        }
        /// <summary>
        /// 柜台代码
        /// </summary>
        int _counterId;

        public void SetButtonBorderThickness(System.Windows.Thickness thickness)
        {
            _button.BorderThickness =thickness;
        }
        private void CompanySelectControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Null here means SetLastLoginInfo found no matching company or counter, so a
            // placeholder prompt is shown in the dimmer C3 colour.
            if (_button.Content == null)
            {
                _button.Content = "请选择期商柜台";
                SetForeText(BrushKeys.C3);
            }
        }
        private void SetForeText(string brushKeys)
        {
            // Looks up the TextBlock named "tb" inside the button's template; if the applied
            // template has none, the colour change is skipped.
            TextBlock textBlock = _button.Template.FindName("tb", _button) as TextBlock;
            if (textBlock != null)
            {
                textBlock.SetForegroundKey(brushKeys);
            }
        }
        /// <summary>
        /// 设置上次登录柜台信息
        /// </summary>
        void SetLastLoginInfo()
        {
            ICompany company = CompanyCollection.Companies.Find(x => x.CompanyID == _companyId);
            // A missing company short-circuits through ?., so counter, company and button content
            // all end up null instead of throwing.
            Counter counter = company?.CounterList.Find(x => x.CounterID == _counterId);
            _button.Content = counter?.CounterName;
            CurrentCompany = company;
            CurrentCounter = counter;
        }
        private void InitControl()
        {
            Style styleCustom = Application.Current.Resources["SmartComboBox"] as Style;
            // Registering the style under typeof(Button) in this border's resources makes it the
            // implicit style of the child button.
            this.Resources.Add(typeof(Button), styleCustom);

            Child = _button;

            _button.Click += _button_Click;
            MouseDown += CompanySelectControl_MouseDown;

            string bakcgroundBrusk = Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F1,0.1);
            this.SetBackgroundKey( bakcgroundBrusk);
            Cursor = Cursors.Hand;
        }

        private void CompanySelectControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ShowCompanySelectWindow();
        }

        private void CompanySelectWindow_Confirm(ICompany company, Counter counter)
        {
            CurrentCompany = company;
            CurrentCounter = counter;
            // Switches the text back to the normal C1 colour, replacing the placeholder colour set
            // on load.
            _button.Content = counter.CounterName;
            SetForeText(BrushKeys.C1);
        }

        private void _button_Click(object sender, RoutedEventArgs e)
        {
            ShowCompanySelectWindow();
        }
        private void ShowCompanySelectWindow()
        {
            // The stored ids are selected before ShowDialog, which blocks until the dialog closes.
            CompanySelectWindow window = new CompanySelectWindow(false, CompanyType.Stock);
            window.Owner = Window.GetWindow(this);
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            window.Confirm += CompanySelectWindow_Confirm;
            window.Show(_companyId, _counterId);
            window.ShowDialog();
        }
    }
}
