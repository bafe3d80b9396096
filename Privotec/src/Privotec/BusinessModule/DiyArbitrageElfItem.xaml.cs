/*
 * Code-behind for an item that shows one CodeListItem. Setting CodeItem fills the name and code
 * text and chooses whether to show a main-contract marker.
 */
using Jalsavan.Sdk;
using Privotec.Core;
using System.Windows.Controls;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// Interaction logic for DiyArbitrageElfItem.xaml
    /// </summary>
    public partial class DiyArbitrageElfItem : Border
    {
        private CodeListItem _codeItem;

        public CodeListItem CodeItem
        {
            get { return _codeItem; }
            // Expects a non-null value, since market_str is read straight away. Arbitrage and
            // option markets hide the code text. The main-contract border is shown only when the
            // market is futures or spot and MainContractClass reports the security as a main
            // contract.
            set
            {
                _codeItem = value;

                Market market = Market.Parse(value.market_str);
                if (market.IsArbitrageMarket() || market.IsOption())
                {
                    _txtSecurityCode.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    _txtSecurityCode.Text = value.code_display;
                }

                var security = new Security(market, value.code);
                
                if (market.IsFutureOrSpot() && MainContractClass.Getinstance().IsMainContract(security))
                {
                    _borderMain.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    _borderMain.Visibility = System.Windows.Visibility.Collapsed;
                }
               
                _txtSecurityName.Text = value.name;
            }
        }

        public DiyArbitrageElfItem()
        {
            this.InitializeComponent();
        }
    }
}
