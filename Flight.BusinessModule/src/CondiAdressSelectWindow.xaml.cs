/*
 * Window for choosing a conditional-order gateway address for a given company and counter. The
 * constructor starts loading condition items from the web data service. Those items are filtered
 * down to this company and counter, and their gateway addresses fill the combo box. Static fields
 * keep the last applied company, counter and address across windows. SetLastText shows that choice
 * once all three are set, and the button stores the current selection there.
 */
using Flight.Base;
using Jalsavan.Sdk;
using Jalsavan.Sdk.FuturePro;
using System.Linq;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Privotec.Util;
using Privotec.CompositeControl;
using Privotec.UI;

namespace Flight.BusinessModule
{
    /// <summary>
    /// CondiAdressSelectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CondiAdressSelectWindow : TradeWindow
    {
        //全局参数，用于在报单中，记忆历史选择。
        public static ICompany Company;
        public static Counter Counter;
        public static string CondiAddress = string.Empty;
        private ICompany _company;
        private Counter _counter;
        public CondiAdressSelectWindow(ICompany company,Counter counter) : base(false)
        {
            _company = company;
            _counter = counter;

            InitializeComponent();
            this.SetTitleContent("选择条件单网关");
            SetLastText();

            // Not awaited, so the window opens before the list arrives and the combo box fills
            // when the request completes.
            GetCondiAdress(_company, _counter);
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
        }


        public async Task GetCondiAdress(ICompany company,Counter counter)
        {
            var CondiItems = await FuturesWebDataHelper.GetFuturesDataAsync<List<ConditionItem>>(HttpManager.GetReplaceUrl(UrlType.UpdateCounterConditionInfoAll), FuturesDataType.CONDITION, true);
            List<string> adressIps = new List<string>();
            foreach (var item in CondiItems)
            {
                if (string.IsNullOrEmpty(item.qs_id) || string.IsNullOrEmpty(item.wt_id))
                    continue;

                if (!string.Equals(company.CompanyID, item.company_id))
                    continue;

                if (!string.Equals(counter.OutCompanyID, item.qs_id))
                    continue;

                if (item.wt_id != counter.OutCounterID)
                    continue;
                //满足交易柜台ID等相同
                if (item.can_stop == 1 || (item.can_stop == 2 && InnerUser.IsInner()))
                {
                    if (string.IsNullOrWhiteSpace(item.gateway_address))
                    {
                        continue;
                    }

                    // Only the whole string is trimmed, so "a, b" yields "a" and " b".
                    adressIps = item.gateway_address.Trim().Split(',').ToList();
                }

            }

            cbAdress.ItemsSource = adressIps;

        }

        private void SetLastText()
        {
            if (Company != null && Counter != null && !string.IsNullOrEmpty(CondiAddress)) 
            {
                tbNet.Text = Counter.CounterName + " : " + CondiAddress;
            }
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Company = _company;
            Counter = _counter;
            // With nothing selected, the address becomes empty, and SetLastText then leaves the
            // earlier text in place.
            CondiAddress = cbAdress.SelectedItem == null ? string.Empty : cbAdress.SelectedItem.ToString();
            SetLastText();

            MessageTipWindowShow.GlobalTipShow("条件单网关应用成功！", TipIconKeys.Success);
        }
    }


}
