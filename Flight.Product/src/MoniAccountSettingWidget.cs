/*
 * Builds a fixed-size dialog that shows the logged-in account's id next to two account names read
 * from the simulated trade service. The constructor lays out the label grid at once and leaves the
 * two value cells empty. The Loaded handler then fills them asynchronously. The two reads run one
 * after the other, and the seen mark is sent only after both return.
 */
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product
{
    /// <summary>
    /// The simulated account's settings dialog (general settings, "模拟账户设置"): the account
    /// logged in, the user's simulated account and simulated-match account as the simulated trade
    /// server (SimulateTrade) holds them. Opening it marks the new match as seen.
    /// </summary>
    public class MoniAccountSettingWidget : TradeWindow
    {
        private readonly BrokerAccount _account;
        /// <summary>
        /// The two value cells are kept as fields so LoadAccounts can fill them after the layout is
        /// built.
        /// </summary>
        private readonly TextBlock _tbkMoniAccount = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        private readonly TextBlock _tbkMatchAccount = new TextBlock { VerticalAlignment = VerticalAlignment.Center };

        public MoniAccountSettingWidget(BrokerAccount account) : base(false)
        {
            _account = account;
            Width = 360;
            Height = 200;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Title = "模拟账户设置";
            SetTitleContent(Title);
            HideMaxAndMinBtn();
            this.EnableEscapeQuit();
            Content = InitView();
            // The reads start only once the window is loaded, so the two value cells stay blank
            // until the service answers.
            Loaded += async (s, e) => await LoadAccounts();
        }

        private Grid InitView()
        {
            var grid = new Grid { Margin = new Thickness(24, 16, 24, 16) };
            // A fixed 110-wide label column and a value column that takes the rest. The star last
            // row takes the leftover height, so the close button sits at the bottom right.
            grid.AddColumns(new GridLength(110), new GridLength(1, GridUnitType.Star));
            grid.AddRows(new GridLength(30), new GridLength(30), new GridLength(30), new GridLength(1, GridUnitType.Star));
            grid.AddChildFLight(new TextBlock { Text = "当前登录账号:", VerticalAlignment = VerticalAlignment.Center }, 0, 0);
            grid.AddChildFLight(new TextBlock { Text = _account?.AccountID, VerticalAlignment = VerticalAlignment.Center }, 1, 0);
            grid.AddChildFLight(new TextBlock { Text = "模拟交易账号:", VerticalAlignment = VerticalAlignment.Center }, 0, 1);
            grid.AddChildFLight(_tbkMoniAccount, 1, 1);
            grid.AddChildFLight(new TextBlock { Text = "模拟大赛账号:", VerticalAlignment = VerticalAlignment.Center }, 0, 2);
            grid.AddChildFLight(_tbkMatchAccount, 1, 2);

            var btnClose = new Button { Content = "关闭", Width = 80, Height = 26, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom };
            btnClose.Click += (s, e) => Close();
            grid.AddChildFLight(btnClose, 1, 3);
            return grid;
        }

        /// <summary>
        /// Reads both accounts of the signed-in user; a failed read shows the server's message in
        /// place of the account.
        /// </summary>
        private async Task LoadAccounts()
        {
            var userId = NewProtocol.CurrentToken?.UserId;
            var moni = await SimulateTrade.GetAccount(userId);
            _tbkMoniAccount.Text = moni.IsError ? moni.ErrorMsg : moni.Data;
            // This read starts only after the first one has finished.
            var match = await SimulateTrade.GetMatchAccount(userId);
            _tbkMatchAccount.Text = match.IsError ? match.ErrorMsg : match.Data;
            // This runs after both reads, even when either of them returned an error.
            SimulateTrade.SimulateMatchClicked();
        }
    }
}
