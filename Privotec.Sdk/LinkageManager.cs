using Flight.Base;
using Privotec.Core;
using Privotec.Interface;

namespace Privotec.Sdk
{
    /// <summary>
    /// Linkage between the widgets of one group: a widget that changes its product class, account,
    /// period or security notifies here, and the other registered widgets of its group (same group
    /// name on the same page, or on any page for a group kept in the Group*Dic tables, the groups
    /// shared over screens) follow. The sender's own container is skipped.
    /// </summary>
    public class LinkageManager
    {
        private static readonly LinkageManager _instance = new LinkageManager();

        private readonly List<IProductClassLinkage> _productClassWidgets = new List<IProductClassLinkage>();
        private readonly List<IMultiAccountLinkage> _accountWidgets = new List<IMultiAccountLinkage>();
        private readonly List<IChartPeriodLinkage> _periodCharts = new List<IChartPeriodLinkage>();

        public static LinkageManager GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// The security, account (and trade group) and product class of each group shared over screens.
        /// </summary>
        public Dictionary<string, Security> GroupSecurityDic { get; } = new Dictionary<string, Security>();

        public Dictionary<string, Tuple<BrokerAccount, string>> GroupTradeAccountDic { get; } = new Dictionary<string, Tuple<BrokerAccount, string>>();

        public Dictionary<string, ProductClass> GroupProductClassDic { get; } = new Dictionary<string, ProductClass>();

        /// <summary>
        /// True while a period hotkey changes the charts' period, so they treat it as the user's choice.
        /// </summary>
        public bool IsShortKeyChangingPeriod { get; set; }

        public void AddProductClassLinkWidget(IProductClassLinkage widget) => Add(_productClassWidgets, widget);

        public void RemoveProductClassLinkWidget(IProductClassLinkage widget) => Remove(_productClassWidgets, widget);

        public void AddAccountLinkWidget(IMultiAccountLinkage widget) => Add(_accountWidgets, widget);

        public void RemoveAccountLinkWidget(IMultiAccountLinkage widget) => Remove(_accountWidgets, widget);

        public void AddPeriodLinkChart(IChartPeriodLinkage chart) => Add(_periodCharts, chart);

        public void RemovePeriodLinkChart(IChartPeriodLinkage chart) => Remove(_periodCharts, chart);

        public void NotifyProductClassLinkage(ProductClassLinkageParam param)
        {
            if (param == null)
            {
                return;
            }
            if (GroupProductClassDic.ContainsKey(param.DiyGroupName ?? string.Empty))
            {
                GroupProductClassDic[param.DiyGroupName] = param.ProductClass;
            }
            foreach (var widget in Snapshot(_productClassWidgets))
            {
                var other = widget.ProductLinkageParam;
                if (other != null && IsLinked(param.DiyGroupName, param.DiyPageHashCode, param.DiyContainerHashCode, other.DiyGroupName, other.DiyPageHashCode, other.DiyContainerHashCode))
                {
                    widget.SetProductClass(param.ProductClass);
                }
            }
        }

        public void NotifyAccountLinkage(AccountLinkageParam param)
        {
            if (param == null)
            {
                return;
            }
            if (GroupTradeAccountDic.ContainsKey(param.DiyGroupName ?? string.Empty))
            {
                GroupTradeAccountDic[param.DiyGroupName] = new Tuple<BrokerAccount, string>(param.BrokerAccount, param.TradeGroupID);
            }
            foreach (var widget in Snapshot(_accountWidgets))
            {
                var other = widget.AccountLinkageParam;
                if (other != null && IsLinked(param.DiyGroupName, param.DiyPageHashCode, param.DiyContainerHashCode, other.DiyGroupName, other.DiyPageHashCode, other.DiyContainerHashCode))
                {
                    widget.SetTradeAccount(param.BrokerAccount, param.TradeGroupID);
                }
            }
        }

        public void NotifyPeriodLinkage(ChartLinkageRangeParam param, Period period)
        {
            if (param == null)
            {
                return;
            }
            foreach (var chart in Snapshot(_periodCharts))
            {
                var other = chart.GetLinkageRangeParam();
                if (other != null && IsLinked(param.DiyGroupName, param.DiyPageHashCode, param.DiyContainerHashCode, other.DiyGroupName, other.DiyPageHashCode, other.DiyContainerHashCode))
                {
                    chart.SetPeriodLink(param, period);
                }
            }
        }

        /// <summary>
        /// Hands the security to the linked charts of the group that take a security (IChartSecurityLinkage).
        /// </summary>
        public void NotifySecurityLinkage(ChartLinkageRangeParam param, Security security)
        {
            if (param == null)
            {
                return;
            }
            if (GroupSecurityDic.ContainsKey(param.DiyGroupName ?? string.Empty))
            {
                GroupSecurityDic[param.DiyGroupName] = security;
            }
            foreach (var chart in Snapshot(_periodCharts).OfType<IChartSecurityLinkage>())
            {
                var other = chart.ChartLinkagePara;
                if (other != null && IsLinked(param.DiyGroupName, param.DiyPageHashCode, param.DiyContainerHashCode, other.DiyGroupName, other.DiyPageHashCode, other.DiyContainerHashCode))
                {
                    chart.SetSecurityLink(param, security);
                }
            }
        }

        /// <summary>
        /// Whether a widget (group, page, container) follows the sender's: same named group, another
        /// container, and the same page unless the group is shared over screens.
        /// </summary>
        public bool IsLinked(string group, int page, int container, string otherGroup, int otherPage, int otherContainer)
        {
            if (string.IsNullOrEmpty(group) || group != otherGroup || container == otherContainer)
            {
                return false;
            }
            return page == otherPage || GroupSecurityDic.ContainsKey(group) || GroupTradeAccountDic.ContainsKey(group) || GroupProductClassDic.ContainsKey(group);
        }

        private void Add<T>(List<T> list, T item)
        {
            lock (list)
            {
                if (item != null && !list.Contains(item))
                {
                    list.Add(item);
                }
            }
        }

        private void Remove<T>(List<T> list, T item)
        {
            lock (list)
            {
                list.Remove(item);
            }
        }

        private List<T> Snapshot<T>(List<T> list)
        {
            lock (list)
            {
                return list.ToList();
            }
        }
    }
}
