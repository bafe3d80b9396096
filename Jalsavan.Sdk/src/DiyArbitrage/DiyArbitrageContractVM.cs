/*
 * Holds the editable state of a custom arbitrage contract: its strategy, its follow and risk
 * settings, its order types, the legs offered for the initiative choice, and one
 * DiyArbitrageSendOrderArgVM row per security. LoadData fills it from a stored contract.
 * UpdateData rebuilds the legs and rows from a parsed expression. GetAddArbitrageContractArg turns
 * the current state back into a request. Each row created here keeps a reference to this object.
 * LegDic entries and InitiativeLeg are built as DiyLeg values by GetLegSecurity, which uses a
 * looked-up option code as display text for option markets.
 */
using Flight.Base;
using Privotec.Core;
using Privotec.Util;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Jalsavan.Sdk.DiyArbitrage
{
    public class DiyArbitrageContractVM : NotifyPropertyChanged
    {
        #region 属性

        /// <summary>
        /// Starts empty rather than null; LoadData overwrites it with the stored contract name.
        /// </summary>
        private string _name = "";

        public string Name
        {
            get => _name;
            set => OnPropertyChanged(value, ref _name, nameof(Name));
        }

        private ArbitrageTradeStrategy _selectedStrategy;

        public ArbitrageTradeStrategy SelectedStrategy
        {
            get => _selectedStrategy;
            set => OnPropertyChanged(value, ref _selectedStrategy, nameof(SelectedStrategy));
        }

        /// <summary>
        /// Offers only Concurrent and GeneralTrigger, each keyed to its enum description text;
        /// below, GeneralTrigger is the one strategy that gets an initiative leg.
        /// </summary>
        public Dictionary<ArbitrageTradeStrategy, string> ArbitrageStrategyDic { get; set; } = new Dictionary<ArbitrageTradeStrategy, string>()
             {
                 { ArbitrageTradeStrategy.Concurrent, ArbitrageTradeStrategy.Concurrent.GetEnumDescription() } ,
                 { ArbitrageTradeStrategy.GeneralTrigger, ArbitrageTradeStrategy.GeneralTrigger.GetEnumDescription() } ,
             };

        /// <summary>
        /// Backs IsRiskAttach, which is declared further down; it is sent only under
        /// GeneralTrigger.
        /// </summary>
        private bool _isRiskAttatch;

        /// <summary>
        /// Choices for FollowTickAmount, one to five ticks; FollowTickAmount itself starts at 1.
        /// </summary>
        private List<int> _tickAmountList = new List<int>() { 1, 2, 3, 4, 5 };

        public List<int> TickAmountList
        {
            get => _tickAmountList;
            set => OnPropertyChanged(value, ref _tickAmountList, nameof(TickAmountList));
        }

        private int _followTickAmount = 1;

        public int FollowTickAmount
        {
            get => _followTickAmount;
            set => OnPropertyChanged(value, ref _followTickAmount, nameof(FollowTickAmount));
        }

        /// <summary>
        /// Choices for FollowCount, keyed 1 to 10 with the same number as display text; FollowCount
        /// starts at 1.
        /// </summary>
        public Dictionary<int, string> AllFollowCountDic { get; set; } = new Dictionary<int, string>()
             {
                 {
                     1,"1"
                 },
                 {
                     2,"2"
                 },
                 {
                     3,"3"
                 },
                 {
                     4,"4"
                 },
                 {
                     5,"5"
                 },
                 {
                     6,"6"
                 },
                 {
                     7,"7"
                 },
                 {
                     8,"8"
                 },
                 {
                     9,"9"
                 },
                 {
                     10,"10"
                 },
             };

        private int _followCount = 1;

        public int FollowCount
        {
            get => _followCount;
            set => OnPropertyChanged(value, ref _followCount, nameof(FollowCount));
        }

        public bool IsRiskAttach
        {
            get => _isRiskAttatch;
            set => OnPropertyChanged(value, ref _isRiskAttatch, nameof(IsRiskAttach));
        }

        /// <summary>
        /// Holds one DiyLeg per unfiltered security; securities that
        /// SecurityHelper.IsNeedFilterSecurity flags get a row in SendOrderArgList but no entry
        /// here.
        /// </summary>
        public ObservableCollection<DiyLeg> LegDic { get; set; } =
                new ObservableCollection<DiyLeg>();

        /// <summary>
        /// Offered for AllOrderType, which is sent under both strategies; unlike the initiative
        /// list it includes LMT, TOP5 and SpecialReverseRepurchase.
        /// </summary>
        public Dictionary<OrderType, string> AllOrderTypeDic { get; set; } = new Dictionary<OrderType, string>()
        {
            { OrderType.Auto,OrderType.Auto.GetEnumDescription() },
            { OrderType.MKT,OrderType.MKT.GetEnumDescription() },
            { OrderType.TOP5,OrderType.TOP5.GetEnumDescription() },
            { OrderType.LMT,OrderType.LMT.GetEnumDescription() },
            { OrderType.SpecialReverseRepurchase,OrderType.SpecialReverseRepurchase.GetEnumDescription() },

        };

        /// <summary>
        /// Defaults to Auto, the first entry of AllOrderTypeDic.
        /// </summary>
        private OrderType _allOrderType = OrderType.Auto;

        public OrderType AllOrderType
        {
            get => _allOrderType;
            set => OnPropertyChanged(value, ref _allOrderType, nameof(AllOrderType));
        }

        /// <summary>
        /// Under GeneralTrigger, GetAddArbitrageContractArg marks the row whose security matches
        /// this leg as initiative; UpdateInitiativeLeg sets it to null under Concurrent.
        /// </summary>
        private DiyLeg _initiativeLeg;

        public DiyLeg InitiativeLeg
        {
            get => _initiativeLeg;
            set => OnPropertyChanged(value, ref _initiativeLeg, nameof(InitiativeLeg));
        }

        /// <summary>
        /// Offers a different set from AllOrderTypeDic, including PrivotecOptimalFive, because it
        /// applies only to the initiative leg.
        /// </summary>
        public Dictionary<OrderType, string> InitiativeOrderTypeDic { get; set; } = new Dictionary<OrderType, string>()
        {
            { OrderType.Auto,OrderType.Auto.GetEnumDescription() },
            { OrderType.MKT,OrderType.MKT.GetEnumDescription() },
            { OrderType.FIVELEVEL,OrderType.FIVELEVEL.GetEnumDescription() },

        };

        private OrderType _initiativeOrderType = OrderType.Auto;

        public OrderType InitiativeOrderType
        {
            get => _initiativeOrderType;
            set
            {
                OnPropertyChanged(value, ref _initiativeOrderType, nameof(InitiativeOrderType));

                // With Market or PrivotecOptimalFive, no follow rule can be kept, so the follow type
                // is forced to Nothing. Any other type leaves InitiativeFollow unchanged.
                if (_initiativeOrderType == OrderType.MKT || _initiativeOrderType == OrderType.FIVELEVEL)
                {
                    InitiativeFollow = InitiativeFollowType.Nothing;
                }
            }
        }

        /// <summary>
        /// Follow choices for the initiative leg; Nothing is also the value the InitiativeOrderType
        /// setter forces.
        /// </summary>
        public Dictionary<InitiativeFollowType, string> InitiativeFollowTypeDic { get; set; } = new Dictionary<InitiativeFollowType, string>()
        {
            { InitiativeFollowType.Nothing,InitiativeFollowType.Nothing.GetEnumDescription() },
            { InitiativeFollowType.Bid,InitiativeFollowType.Bid.GetEnumDescription() },
            { InitiativeFollowType.NewestPrice,InitiativeFollowType.NewestPrice.GetEnumDescription() },

        };

        private InitiativeFollowType _initiativeFollow;

        public InitiativeFollowType InitiativeFollow
        {
            get => _initiativeFollow;
            set => OnPropertyChanged(value, ref _initiativeFollow, nameof(InitiativeFollow));
        }

        /// <summary>
        /// Follow choices for the legs other than the initiative one, sent only under
        /// GeneralTrigger.
        /// </summary>
        public Dictionary<UnInitiativeFollowType, string> UnInitiativeFollowTypeDic { get; set; } = new Dictionary<UnInitiativeFollowType, string>()
        {
            { UnInitiativeFollowType.Chase,UnInitiativeFollowType.Chase.GetEnumDescription() },
            { UnInitiativeFollowType.None,UnInitiativeFollowType.None.GetEnumDescription() },
            { UnInitiativeFollowType.Passive,UnInitiativeFollowType.Passive.GetEnumDescription() },

        };

        private UnInitiativeFollowType _unInitiativeFollow;

        public UnInitiativeFollowType UnInitiativeFollow
        {
            get => _unInitiativeFollow;
            set => OnPropertyChanged(value, ref _unInitiativeFollow, nameof(UnInitiativeFollow));
        }

        /// <summary>
        /// One row per security of the expression, filtered ones included, carrying side, volume,
        /// hedge flag, open/close command and the calculate and initiative flags.
        /// </summary>
        public ObservableCollection<DiyArbitrageSendOrderArgVM> SendOrderArgList { get; set; } =
                new ObservableCollection<DiyArbitrageSendOrderArgVM>();

        #endregion

        /// <summary>
        /// Starts from the field defaults; LoadData or UpdateData fill the lists afterwards.
        /// </summary>
        public DiyArbitrageContractVM()
        {
        }

        /// <summary>
        /// Copies the stored contract for pSecurity into this object. It awaits the contract,
        /// copies the scalar settings, then adds one row per stored leg, fills LegDic from the
        /// distinct securities of the contract's Detail expression and resolves InitiativeLeg.
        /// Neither list is cleared first, so calling it twice on one instance adds every row again.
        /// </summary>
        public async Task LoadData(Security pSecurity)
        {
            var diyArbitrageContract = await DiyArbitrageContractManager.GetDiyArbitrageContract(pSecurity);

            Name = diyArbitrageContract.Name;
            SelectedStrategy = diyArbitrageContract.TradeStrategy;

            FollowTickAmount = diyArbitrageContract.FollowTickAmount;
            FollowCount = diyArbitrageContract.FollowCount;
            IsRiskAttach = diyArbitrageContract.IsRiskManagementOpen;

            //交易参数
            InitiativeOrderType = diyArbitrageContract.InitiativeOrderType;
            AllOrderType = diyArbitrageContract.AllOrderType;
            // InitiativeFollow is set after InitiativeOrderType, so the stored follow type
            // replaces the Nothing that the setter forces for MKT or FIVELEVEL.
            InitiativeFollow = diyArbitrageContract.InitiativeFollowType;
            UnInitiativeFollow = diyArbitrageContract.UnInitiativeFollowType;

            // With no stored leg rows the method returns here, leaving LegDic empty and
            // InitiativeLeg unset.
            if (diyArbitrageContract.SendOrderArgList == null)
                return;

            foreach (var item in diyArbitrageContract.SendOrderArgList)
            {
                // Rebuilds a Security from the stored market and code strings; the display text
                // starts as the code and becomes the looked-up option code for option markets.
                var security = new Security(item.Leg.MarketStr, item.Leg.CodeStr);
                // The object initializer assigns IsInitiative after IsCalculate, so the setter has
                // already cleared IsCalculate on an initiative row.
                var orderArgvm = new DiyArbitrageSendOrderArgVM(this)
                {
                    Security = security,
                    DisplayStr = security.Code.ToString(),
                    HedgeFlag = item.HedgeFlag,
                    Command = item.OrderCommand,
                    ExpectedOrderSide = item.OrderSide,
                    SelectedOrderSide = item.OrderSide,
                    Volume = item.Quantity,
                    IsCalculate = item.IsCalculate,
                    IsInitiative = item.IsInitiative,
                };

                if (security.Market.IsOption())
                {
                    orderArgvm.DisplayStr = await CodeDBHelper.AsyncGetOptionCodeByKey(security, true);
                }

                if (orderArgvm.IsInitiative)
                {
                    orderArgvm.IsCalculate = false;
                }

                // Runs last, so a filtered security always ends up calculated; a filtered
                // initiative row finishes with IsCalculate true.
                if (SecurityHelper.IsNeedFilterSecurity(orderArgvm.Security))
                {
                    orderArgvm.IsCalculate = true;
                }

                SendOrderArgList.Add(orderArgvm);
            }

            // LegDic comes from the Detail expression rather than from the stored rows, and
            // filtered securities are skipped as in UpdateData.
            DiyArbitrageParseInfo parseInfo = new DiyArbitrageParseInfo(diyArbitrageContract.Detail);

            foreach (var security in parseInfo.GetDistinctSecurities())
            {
                if (SecurityHelper.IsNeedFilterSecurity(security)) continue;

                LegDic.Add(await GetLegSecurity(security));
            }

            if (diyArbitrageContract.InitiativeLeg != null)
            {
                // The stored leg is turned into a Security and back into a new DiyLeg, so it
                // follows the same display text rules as the LegDic entries.
                var legSecurity = DiyArbitrageContractManager.GetSecurity(diyArbitrageContract.InitiativeLeg);
                InitiativeLeg = await GetLegSecurity(legSecurity);
            }
        }
        /// <summary>
        /// Rebuilds both lists from a parsed expression, dropping earlier rows. Each security gets
        /// a row whose volume and side come from its ratio entry, and unfiltered securities also
        /// get a DiyLeg in LegDic. The lookup pDic[sec] requires every returned security to be a
        /// key of the ratio dictionary.
        /// </summary>
        public async Task UpdateData(DiyArbitrageParseInfo parseInfo)
        {
            LegDic.Clear();
            SendOrderArgList.Clear();

            var securities = parseInfo.GetDistinctSecurities();      // 获得不去重 只去连续相同的securities
            var pDic = parseInfo.GetPeibiDic();                      // 获得配比字典

            for (int i = 0; i < securities.Count; i++)
            {
                var sec = securities[i];

                var argVM = new DiyArbitrageSendOrderArgVM(this)
                {
                    Security = sec,
                    DisplayStr = sec.Code.ToString(),
                };                                                 // 初始化ArgVM

                if (sec.Market.IsOption())
                {
                    argVM.DisplayStr = await CodeDBHelper.AsyncGetOptionCodeByKey(sec, true);
                }

                // Filtered securities are calculated rows; all others start uncalculated.
                argVM.IsCalculate = SecurityHelper.IsNeedFilterSecurity(sec);
                // The ratio's magnitude gives the volume and its sign gives the side: -2 gives
                // Volume 2 and Sell, 3 gives Volume 3 and Buy, and 0 gives Volume 0 and Sell.
                argVM.Volume = System.Math.Abs(pDic[sec]);
                argVM.SelectedOrderSide = pDic[sec] > 0 ? OrderSide.Buy : OrderSide.Sell;
                argVM.ExpectedOrderSide = pDic[sec] > 0 ? OrderSide.Buy : OrderSide.Sell;
                SendOrderArgList.Add(argVM); // 添加到列表控件ArgVMs

                // Filtered securities stop here, so they have a row but no LegDic entry and can
                // never become the initiative leg.
                if (SecurityHelper.IsNeedFilterSecurity(sec)) continue;

                var legSecurity = await GetLegSecurity(sec);       // 获得LegSecurity
                LegDic.Add(legSecurity);                         // 添加到下拉ComboBox

                // Under GeneralTrigger, the first unfiltered security becomes the initiative leg
                // by default. Concurrent leaves InitiativeLeg untouched.
                if (LegDic.Count == 1 && SelectedStrategy == ArbitrageTradeStrategy.GeneralTrigger)
                {
                    InitiativeLeg = LegDic.First();                // 设置主动腿
                    // Setting the flag also clears IsCalculate through the row's setter; only this
                    // first unfiltered row is flagged.
                    argVM.IsInitiative = true;
                }
            };
        }

        /// <summary>
        /// Builds the add-contract request. Concurrent sends only AllOrderType. GeneralTrigger also
        /// sends the initiative, follow and risk settings.
        /// </summary>
        public AddArbitrageContractArg GetAddArbitrageContractArg(DiyArbitrageParseInfo parseInfo, string contractName, uint digits)
        {
            var arg = new AddArbitrageContractArg()
            {
                PrefixExpression = parseInfo.GetPrefixRequestArg(),
                Name = contractName,
                Digits = digits,
                Strategy = SelectedStrategy
            };

            if (SelectedStrategy == ArbitrageTradeStrategy.Concurrent)
            {
                arg.AllOrderType = AllOrderType;
            }
            else
            {
                //交易参数
                arg.AllOrderType = AllOrderType;
                arg.InitiativeOrderType = InitiativeOrderType;
                arg.InitiativeFollowType = InitiativeFollow;
                arg.UnInitiativeFollowType = UnInitiativeFollow;

                arg.IsRiskManagementOpen = IsRiskAttach;
                arg.FollowTickAmount = FollowTickAmount;
                arg.FollowCount = FollowCount;
                arg.InitiativeLeg = InitiativeLeg;
            }

            arg.SendOrderArgList = new List<DiyArbitrageLegArg>();//根据VM 的值，为了 IsInitiative 赋值 .

            foreach (var item in SendOrderArgList)
            {
                // IsInitiative is worked out again here: it is true only under GeneralTrigger, for
                // the row whose Security equals the one derived from InitiativeLeg, so the row's
                // own flag is not what gets sent. Rows for filtered securities are sent too, with
                // their IsCalculate flag.
                var sendOrderArg = new DiyArbitrageLegArg()
                {
                    Leg = new DiyLeg(item.Security.Market.ToString(), item.Security.Code.ToString()),
                    HedgeFlag = item.HedgeFlag,
                    OrderCommand = item.Command,
                    OrderSide = item.SelectedOrderSide,
                    Quantity = item.Volume,
                    IsCalculate = item.IsCalculate,
                    IsInitiative = SelectedStrategy == ArbitrageTradeStrategy.GeneralTrigger && item.Security == DiyArbitrageContractManager.GetSecurity(InitiativeLeg)

                };
                arg.SendOrderArgList.Add(sendOrderArg);
            }

            return arg;
        }

        /// <summary>
        /// Resets every row's open/close command to Auto; hedge flag, side and volume stay as they
        /// are.
        /// </summary>
        public void UpdateOrderCommand()
        {
            foreach (var sendOrderArgVM in SendOrderArgList)
            {
                sendOrderArgVM.Command = OrderCommand.Auto;
            }
        }
        /// <summary>
        /// Under GeneralTrigger, takes the first LegDic entry as the initiative leg, or null when
        /// LegDic is empty; otherwise clears it. The rows' IsInitiative flags are left unchanged.
        /// </summary>
        public void UpdateInitiativeLeg()
        {
            if (SelectedStrategy == ArbitrageTradeStrategy.GeneralTrigger)
            {
                InitiativeLeg = LegDic.FirstOrDefault();
                return;
            }
            InitiativeLeg = null;
        }

        /// <summary>
        /// Builds a new DiyLeg from the security's market and code strings on each call, so two
        /// calls for one security return separate instances.
        /// </summary>
        private async Task<DiyLeg> GetLegSecurity(Security security)
        {
            DiyLeg legSecurity = new DiyLeg()
            {
                MarketStr = security.Market.ToString(),
                CodeStr = security.Code.ToString(),
                DisplayStr = security.Code.ToString(),
            };

            if (security.Market.IsOption())   // 有期权代码先查库，否则使用来源未八位代码
            {
                legSecurity.DisplayStr = await CodeDBHelper.AsyncGetOptionCodeByKey(security, true);
            }

            return legSecurity;
        }
    }
}
