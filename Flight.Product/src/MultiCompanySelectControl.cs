/*
 * Shows a button styled like a combo box; clicking it opens a modal CompanySelectWindow for
 * choosing a futures company and one of its counters. A confirmed choice fills CompanyID,
 * CounterID, ApiInfos, ApiID and IsMoni. It also switches the button from its placeholder text in
 * brush C3 to the counter name in brush C2. Setting CounterID from outside relabels the button
 * too, by looking the counter up in CompanyCollection under the current CompanyID. CompanyID
 * therefore has to be set before CounterID.
 */
using Flight.API;
using Flight.Base;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product
{
    public class MultiCompanySelectControl : ContentControl
    {
        #region
        public static readonly DependencyProperty ApiIDProperty = DependencyProperty.Register("ApiID", typeof(int), typeof(MultiCompanySelectControl), new PropertyMetadata(0));
        /// <summary>
        /// ApiID
        /// </summary>
        public int ApiID
        {
            get { return (int)GetValue(ApiIDProperty); }
            set { SetValue(ApiIDProperty, value); }
        }
        public static readonly DependencyProperty CompanyIDProperty = DependencyProperty.Register("CompanyID", typeof(string), typeof(MultiCompanySelectControl), new PropertyMetadata(null));
        /// <summary>
        /// CompanyID
        /// </summary>
        public string CompanyID
        {
            get { return (string)GetValue(CompanyIDProperty); }
            set { SetValue(CompanyIDProperty, value); }
        }
        public static readonly DependencyProperty IsMoniProperty = DependencyProperty.Register("IsMoni", typeof(bool), typeof(MultiCompanySelectControl), new PropertyMetadata(false));
        /// <summary>
        /// IsMoni
        /// </summary>
        public bool IsMoni
        {
            get { return (bool)GetValue(IsMoniProperty); }
            set { SetValue(IsMoniProperty, value); }
        }
        /// <summary>
        /// CounterID starts at -1. The change callback only runs when the value actually changes,
        /// so assigning the same counter again does not refresh the label.
        /// </summary>
        public static readonly DependencyProperty CounterIDProperty = DependencyProperty.Register("CounterID", typeof(int), typeof(MultiCompanySelectControl), new PropertyMetadata(-1, OnCounterIDChanged));
        /// <summary>
        /// CounterID
        /// </summary>
        public int CounterID
        {
            get { return (int)GetValue(CounterIDProperty); }
            set { SetValue(CounterIDProperty, value); }
        }

        private static void OnCounterIDChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MultiCompanySelectControl multiCompanySelectControl)
            {
                multiCompanySelectControl.UpdateOnCounterIDChanged();
            }
        }

        /// <summary>
        /// Finds the company by CompanyID and then its counter by CounterID. If either is missing,
        /// the label stays as it was. Example: with CompanyID still null, setting CounterID leaves
        /// the placeholder text.
        /// </summary>
        private void UpdateOnCounterIDChanged()
        {
            if (CompanyID is not null)
            {
                var tempCompany = CompanyCollection.Companies.FirstOrDefault(o => o.CompanyID == CompanyID);
                if (tempCompany?.CounterList.FirstOrDefault(o => o.CounterID == CounterID) is Counter counter)
                {
                    _btnCompany.Content = counter.CounterName;
                    _btnCompany.SetForegroundKey(BrushKeys.C2);
                }
            }
        }

        public static readonly DependencyProperty ApiInfosProperty = DependencyProperty.Register("ApiInfos", typeof(List<ApiInfo>), typeof(MultiCompanySelectControl), new PropertyMetadata(null));
        /// <summary>
        /// 连接地址
        /// </summary>
        public List<ApiInfo> ApiInfos
        {
            get { return (List<ApiInfo>)GetValue(ApiInfosProperty); }
            set { SetValue(ApiInfosProperty, value); }
        }
        #endregion
        private Button _btnCompany;
        public MultiCompanySelectControl()
        {
            // The application-wide CustomComboBox style is registered as the implicit Button style
            // inside this control, so _btnCompany picks it up without a Style of its own.
            Style trans_style = Application.Current.Resources["CustomComboBox"] as Style;
            Resources.Add(typeof(Button), trans_style);


            _btnCompany = new Button
            {
                IsTabStop = false,
                Content = "点击选择期货公司"
            };
            _btnCompany.SetForegroundKey(BrushKeys.C3);
            _btnCompany.Click += _btnCompany_Click;
            Content = _btnCompany;
        }


        /// <summary>
        /// Opens a modal window owned by the main window. Its Confirm event is the only place in
        /// this class that writes the selection properties.
        /// </summary>
        private void _btnCompany_Click(object sender, RoutedEventArgs e)
        {
            //弹出期货公司列表窗口
            CompanySelectWindow window = new CompanySelectWindow(true, CompanyType.Future)
            {
                Owner = Application.Current.MainWindow,
                Topmost = true,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            window.Confirm += CompanySelectWindow_Confirm;
            window.ShowDialog();
        }

        /// <summary>
        /// CompanyID is assigned before CounterID, so the CounterID callback already finds the
        /// counter and relabels the button; the last two lines set the same label again. ApiID
        /// takes the first entry of the counter's ApiInfos, so the counter needs at least one.
        /// IsMoni is true only for the company ID "MoNiSDK".
        /// </summary>
        private void CompanySelectWindow_Confirm(ICompany company, Counter counter)
        {
            IsMoni = company.CompanyID.Equals("MoNiSDK");
            CompanyID = company.CompanyID;
            CounterID = counter.CounterID;
            ApiInfos = counter.ApiInfos;
            ApiID = counter.ApiInfos[0].ApiID;
            _btnCompany.Content = counter.CounterName;
            _btnCompany.SetForegroundKey(BrushKeys.C2);
        }
    }
}
