/*
 * Shows whether the current user may use an app and switches the window between a search state and
 * an open-or-purchase state. search_permission fetches a UserAppAccess from OperationWeb, or fakes
 * an accessible one in debug mode. Refresh, which set_fixed_permission also calls, writes the
 * item's message and count, calls SetMode and raises OnInitComplete. SetMode stores marker strings
 * in the two buttons' Tag values, and the click handlers hb and hc read them to decide whether to
 * open the purchase or Level-2 page and send a tracking action. The Enable flag swaps dock_main
 * and dock_slave so that only one of them is visible.
 */
using System;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Threading.Tasks;
using Privotec.Util;
using Privotec.Sdk;
using Privotec.UI.Controls;
using Privotec.UI;
using Privotec.Cbas;
using Jalsavan.Sdk;
using Privotec.Core;
using Privotec.CompositeControl;

namespace Privotec.BusinessModule
{
    public partial class OperationAccessWindowContent : UserControl
    {
        #region construction
        #region 子类区域

        private DockPanel dock_content_error_message;
        private Grid grid_content;
        private DockPanel dock_main ;
        private DockPanel dock_slave ;
        private DockPanel dock_content_super_query ;
        private TextBlock tb_times ;
        private TextBlock tb_message ;
        private TextBlock tb_content_search ;
        private TextBlock tb_content_open ;
        private TextBlock tb_introduction ;
        private Button btn_search ;
        private Button btn_introduction ;
        /// <summary>
        /// SetMode puts intro into tb_introduction in the non-accessible states and intro2 in the
        /// accessible state.
        /// </summary>
        private const string intro = "Level-2介绍";
        private const string intro2 = "功能说明";
        #endregion

        public Task InitTask
        {
            get; private set;
        }

        private delegate void OperationHandler(UserAppAccess userAppAccess);

        private event OperationHandler OnInitComplete;
        public string AppAlias { get; set; }
        public UserAppAccess UserAppAccess { get; set; }

        /// <summary>
        /// The parameterless constructor runs first. A WPF element can have only one parent, so a
        /// builder already placed elsewhere is detached by clearing every child of its DockPanel
        /// parent, and then it is docked at the top of the query panel.
        /// </summary>
        private OperationAccessWindowContent(BaseBuilder element) : this()
        {
            if (element.Parent != null)
            {
                (element.Parent as DockPanel).Children.Clear();
            }
            dock_content_super_query.AddChild(element, Dock.Top);
        }

        private CancellationTokenSource cts;
        /// <summary>
        /// AppAlias "supertrans", for example, gives "Operation.supertrans".
        /// </summary>
        private string InternetPage { get { return "Operation." + AppAlias; } }

        private bool enable;

        /// <summary>
        /// A null item means no answer arrived: the busy message, an empty count and
        /// AppAccessType.Default are shown, and tb_message.Tag is false. With an item the tag is
        /// true, and hb uses it to pick its tracking action. dock_main is hidden here, and callers
        /// restore it through Enable.
        /// </summary>
        private void Refresh(UserAppAccess item)
        {
            dock_main.Visibility = Visibility.Hidden;
            string miss = "当前数据处理繁忙，请稍后再试。";
            AppAccessType type = AppAccessType.Default;
            tb_times.Text = string.Empty;
            tb_message.Tag = false;
            if (item != null)
            {
                tb_message.Tag = true;
                miss = item.TipMessage;
                type = item.AppAccessType;
                tb_times.Text = item.AccessTimes.ToString();
            }
            tb_message.Text = miss;
            SetMode(type);

            // Raised after the display is updated, with the same item, which may be null.
            OnInitComplete?.Invoke(item);
         }

        /// <summary>
        /// After every assignment exactly one of dock_main and dock_slave is visible.
        /// </summary>
        public bool Enable
        {
            get
            {
                return enable;
            }
            set
            {
                enable = value;
                if (value)
                {
                    dock_slave.Visibility = Visibility.Hidden;
                    dock_main.Visibility = Visibility.Visible;
                }
                else
                {
                    dock_slave.Visibility = Visibility.Visible;
                    dock_main.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// hb and hc test the Tag strings set here, so changing them needs matching changes there.
        /// Access types not listed fall to default and leave every control as it was.
        /// </summary>
        private void SetMode(AppAccessType type)
        {
            switch (type)
            {
                case AppAccessType.IsAccessable:
                    tb_content_search.Visibility = Visibility.Visible;
                    tb_content_open.Visibility = Visibility.Hidden;
                    dock_content_super_query.Visibility = Visibility.Visible;
                    dock_content_error_message.Visibility = Visibility.Hidden;
                    btn_search.Tag = "search";
                    tb_introduction.Text = intro2;
                    btn_introduction.Tag = "function";
                    break;
                case AppAccessType.NoPermission:
                case AppAccessType.UsedOutTimes:
                case AppAccessType.IsExpired:
                case AppAccessType.Default:

                    btn_search.Tag = "open";
                    tb_content_search.Visibility = Visibility.Hidden;
                    tb_content_open.Visibility = Visibility.Visible;
                    dock_content_super_query.Visibility = Visibility.Hidden;
                    dock_content_error_message.Visibility = Visibility.Visible;
                    tb_introduction.Text = intro;
                    btn_introduction.Tag = "l2";
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// Enable is false while waiting, so dock_slave shows. A null result from GetPermission
        /// reaches Refresh and is shown as the busy state.
        /// </summary>
        private async Task search_permission(string appAlias)
        {
            Enable = false;
            UserAppAccess temp = null;
            if (NewProtocol.IsDebugMode)
            {
                 temp = new UserAppAccess() { AppAccessType = AppAccessType.IsAccessable };
            }
            else
            {
                temp = await OperationWeb.getInstance().GetPermission(appAlias, cts.Token);
            }
            Refresh(temp);
            Enable = true;
        }

        /// <summary>
        /// Reassigning the stored flag reapplies the panel visibility that Refresh overrode by
        /// hiding dock_main, without changing the flag itself.
        /// </summary>
        public void set_fixed_permission(UserAppAccess userAppAccess)
        {
            Refresh(userAppAccess);
            Enable = enable;
        }

        public void CancelRequest()
        {
            // search_permission hands this source's token to GetPermission, so calling this
            // cancels a lookup that is in progress.
            cts.Cancel();
        }
        #endregion
        #region Methods 
        /// <summary>
        /// Acts only in the open state set by SetMode; in the search state the click is not marked
        /// handled here.
        /// </summary>
        private void hb(object sender, RoutedEventArgs e)
        {

            if (btn_search.Tag.Equals("open"))
            {
                // AppAlias chooses the purchase page; the tracking actions below are sent only for
                // supertrans.
                ExplorerHelper.OpenHttp(AdRequester.getInstance().get_url_to_pay(AppAlias));
                e.Handled = true;
                if (AppAlias == "supertrans")
                {
                    // True only when Refresh received a non-null item, so the tracking action
                    // tells a denied answer apart from no answer.
                    if (tb_message.Tag != null && tb_message.Tag is bool && (bool)tb_message.Tag)
                    {
                        CbasControl.SendActionInPage((int)CbasId.复盘_编辑超大单资金分布买卖流向条件, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "开通level2", "超级资金运营" });
                    }
                    else
                    {
                        CbasControl.SendActionInPage((int)CbasId.暂无内容, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "无数据", "开通level2", "超级资金运营" });
                    }
                }
            }

        }

        private void hc(object sender, RoutedEventArgs e)
        {
            // Reacts only to the Level-2 marker; the function marker set in the accessible state
            // does nothing here.
            if (btn_introduction.Tag.Equals("l2"))
            {
                ExplorerHelper.OpenHttp(AdRequester.getInstance().get_l2_url());
                e.Handled = true;
                if (AppAlias == "supertrans")
                {
                    CbasControl.SendActionInPage((int)CbasId.暂无内容, CbasBurying.CommonClick, "level2介绍", "超级资金运营");
                }
            }
        }

        #endregion
    }
}
