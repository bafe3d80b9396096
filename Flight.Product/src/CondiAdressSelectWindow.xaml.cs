/*
 * Lets the user pick a condition-order gateway address for one company and counter pair, and keeps
 * the choice in static fields. On construction it shows any earlier choice and loads a server
 * list, then keeps the addresses from the entry that matches the pair. Clicking the button copies
 * the pair and the selected address into the statics. LoginTrader.InitCondition reads those
 * statics to override the server address list at login.
 */
using Flight.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Privotec.CompositeControl;
using Privotec.Sdk;
using Privotec.UI;
using Flight.BusinessModule;
using Privotec.Util;
using Jalsavan.Sdk.FuturePro;
using Jalsavan.Sdk;
namespace Flight.Product
{
    /// <summary>
    /// CondiAdressSelectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CondiAdressSelectWindow : TradeWindow
    {
        /// <summary>
        /// Last applied gateway address, shared across windows; empty means no override is in
        /// effect.
        /// </summary>
        public static string CondiAddress = string.Empty;

        /// <summary>
        /// The pair the address was applied for; InitCondition compares them with == against the
        /// pair at login, and for the ICompany interface that is reference equality.
        /// </summary>
        public static ICompany Company;
        public static Counter Counter;
        private ICompany _company;
        private Counter _counter;

        public CondiAdressSelectWindow(ICompany company, Counter counter) : base(false)
        {
            _company = company;
            _counter = counter;
            InitializeComponent();
            this.SetTitleContent("选择条件单网关");
            SetLastText();
            GetCondiAdress(_company, _counter);
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// Keeps only items whose company, qs_id and wt_id match the pair. can_stop 1 admits every
        /// user, while 2 admits only inner users; when several items match, the last one with a
        /// non-blank address wins.
        /// </summary>
        public async Task GetCondiAdress(ICompany company, Counter counter)
        {
            var response = await FuturesWebDataHelper.GetFuturesDataAsync<List<ConditionItem>>(HttpManager.GetReplaceUrl(UrlType.SupportCondition), FuturesDataType.CONDITION);
            List<string> adresses = new List<string>();
            foreach (var item in response)
            {
                if (string.IsNullOrEmpty(item.qs_id) || string.IsNullOrEmpty(item.wt_id)) continue;

                if (String.Equals(company.CompanyID, item.company_id) && String.Equals(counter.OutCompanyID, item.qs_id) && item.wt_id == counter.OutCounterID)
                {
                    if (item.can_stop == 1 || (item.can_stop == 2 && InnerUser.IsInner()))
                    {
                        if (!string.IsNullOrWhiteSpace(item.gateway_address))
                        {
                            // Only the whole string is trimmed, so "a,b " gives ["a","b"] but "a,
                            // b" gives ["a"," b"].
                            adresses = item.gateway_address.Trim().Split(',').ToList();
                        }
                    }
                }
            }
            cbAdress.ItemsSource = adresses;
        }

        private void SetLastText()
        {
            if (Company != null && Counter != null && !string.IsNullOrEmpty(CondiAddress))
            {
                tbNet.Text = Counter.CounterName + " : " + CondiAddress;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Company = _company;
            Counter = _counter;
            // With no selection an empty address is stored, which turns off the override in
            // InitCondition.
            CondiAddress = (cbAdress.SelectedItem == null ? string.Empty : cbAdress.SelectedItem.ToString());

            SetLastText();
            MessageTipWindowShow.GlobalTipShow("条件单网关应用成功！", TipIconKeys.Success, null, 3);
        }
    }
}
