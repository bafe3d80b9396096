/*
 * Holds a user-built spread expression as an ordered list of items (securities, operators or
 * brackets, and numeric coefficients), filled either by AddItem or by loading a server
 * comma-separated prefix expression. Each security gets a ratio sign, or peibi, from the operators
 * before it. That ratio is cached in one dictionary and reused by GetPrefixRequestArg, which turns
 * the items into market:code:ratio tokens and re-emits them in prefix order for the server. A
 * second dictionary, filled by AddSecurityPrice, lets TryGetPriceInfixExp swap each security for
 * its price to build an infix price formula.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Flight.Base;
using Privotec.Core;
using Privotec.Util;

namespace Jalsavan.Sdk.DiyArbitrage
{
    /// <summary>
    /// 个性化组合合约解析规则
    /// </summary>
    public class DiyArbitrageParseInfo
    {
        #region Fields

        /// <summary>
        /// A linked list is used so GetPeibiDic can walk backwards from each security through
        /// Previous.
        /// </summary>
        private LinkedList<ExpItemInfo> ExpItems { get; set; } = new LinkedList<ExpItemInfo>();

        /// <summary>
        /// 计算得到的配比系数
        /// </summary>
        private Dictionary<Security, int> _dicSecurityPeibi = new Dictionary<Security, int>();

        /// <summary>
        /// 每个合约的价格，给每个合约变量赋值之后，可得到价格表达式
        /// </summary>
        private Dictionary<Security, double> _dicSecurityPrice = new Dictionary<Security, double>();

        #endregion

        #region Constructors

        public DiyArbitrageParseInfo()
        {
            
        }

        /// <summary>
        /// Parses the server expression at once, filling both the items and the ratios that the
        /// server supplied.
        /// </summary>
        public DiyArbitrageParseInfo(string prefixExp)
        {
            LoadData(prefixExp);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a new list, so changing it does not change the stored expression.
        /// </summary>
        public List<ExpItemInfo> GetItems()
        {
            return ExpItems.ToList();
        }

        /// <summary>
        /// A null item is ignored. Items are always appended at the end, so the order of calls is
        /// the order of the expression.
        /// </summary>
        public void AddItem(ExpItemInfo itemInfo)
        {
            if (itemInfo == null)
            {
                return;
            }
            if (itemInfo.ItemType == ExpItemType.SecurityType)
            {
                if (itemInfo.Security.Market.IsOption() || itemInfo.Security.Market == Markets.ZhengZhouFutures)
                {
                    // Option and Zhengzhou futures securities are looked up again by code and
                    // replaced on the passed item itself; if the lookup fails, the original
                    // security is kept and the failure is logged.
                    Security security = QuerySupport.ConvertSymbolToSecurity(itemInfo.Security.Code.ToString());
                    if (security != null)
                    {
                        itemInfo.Security = security;
                    }
                    else
                    {
                        LogHelper.Quote.LogError($"{nameof(DiyArbitrageParseInfo)} {itemInfo.Security.Code} ConvertSymbolToSecurity failed");
                    }
                }
            }
            ExpItems.AddLast(itemInfo);
        }

        /// <summary>
        /// 获取表达式中的所有的合约
        /// </summary>
        /// <returns></returns>
        public List<Security> GetAllSecurities()
        {
            List<Security> securities = new List<Security>();
            foreach (var item in ExpItems)
            {
                if (item.ItemType == ExpItemType.SecurityType)
                {
                    securities.Add(item.Security);
                }
            }
            return securities;
        }

        /// <summary>
        /// 获取表达式中的合约列表，没有重复的合约
        /// </summary>
        /// <returns></returns>
        public List<Security> GetDistinctSecurities()
        {
            return GetAllSecurities().Distinct().ToList();
        }

        /// <summary>
        /// 生成计算利润余额的前缀表达式,结果用于服务端请求
        /// </summary>
        /// <returns></returns>
        public string GetPrefixRequestArg()
        {
            // Securities become market:code:ratio tokens and all other items keep their content;
            // the infix token list is parsed into a tree and written out in prefix order, joined
            // by commas.
            List<string> expInfixs = new List<string>();
            try
            {
                LinkedListNode<ExpItemInfo> node = ExpItems.First;
                Dictionary<Security, int> peibiDic = GetPeibiDic();
                while (node != null)
                {
                    ExpItemInfo itemInfo = node.Value;
                    if (itemInfo.ItemType == ExpItemType.SecurityType)
                    {
                        // A security missing from the ratio map throws here, and the catch below
                        // turns that into a null result.
                        expInfixs.Add($"{itemInfo.Security.Market.OldIdOrNewMarket}:{itemInfo.Security.Code}:{peibiDic[itemInfo.Security]}");
                    }
                    else
                    {
                        expInfixs.Add(itemInfo.Content);
                    }
                    node = node.Next;
                }
                TreeNode treeNode = ExpressionParse.ParseExpressionByInfix(expInfixs);
                List<string> prefixKeys = new List<string>();
                ExpressionParse.GetPrefixOrder(treeNode, prefixKeys);
                return string.Join(",", prefixKeys);
            }
            catch (Exception ex)
            {
                // On any failure, the infix tokens built so far are logged and the method falls
                // through to return null.
                APMLogger.AddQuoteExceptionAndLocal(ex, $"{nameof(DiyArbitrageParseInfo)}.{nameof(GetPrefixRequestArg)}", string.Join(" ", expInfixs));
            }
            return null;
        }

        /// <summary>
        /// Joins the display contents with no separator, e.g. "IF1706", "-", "IF1709" gives
        /// "IF1706-IF1709".
        /// </summary>
        public string GetInfixShowTip()
        {
            List<string> expInfixs = GetInfixShowList();
            return string.Join("", expInfixs);
        }

        /// <summary>
        /// 获取用于界面显示的列表
        /// </summary>
        /// <returns></returns>
        public List<string> GetInfixShowList()
        {
            List<string> expInfixs = new List<string>();
            foreach (var itemInfo in ExpItems)
            { 
                expInfixs.Add(itemInfo.Content);
            }
            return expInfixs;
        }

        /// <summary>
        /// 获取配比下标,如果计算过的，从保存结果中获取，如果没有，根据表达式计算出配比系数
        /// </summary>
        /// <returns></returns>
        public Dictionary<Security, int> GetPeibiDic()
        {
            // Once the cache holds any entry it is returned as is, so ratios from LoadData or
            // UpdatePeibiDic win, and items added later get no computed ratio.
            if (_dicSecurityPeibi.Any())
            {
                return _dicSecurityPeibi;
            }

            //从后扫描，直到碰到最近的（+、-），或者前面没有节点(说明在表达式最前面了)
            //配比系数为 1 或 -1，如果合约前面是 « -、/ » 运算符，则乘上 -1
            //如果合约前方的系数是一个小于0的数，则乘上 -1 并停止扫描
            for (LinkedListNode<ExpItemInfo> node = ExpItems.First; node != null; node = node.Next)
            {
                ExpItemInfo itemInfo = node.Value;
                if (itemInfo.ItemType == ExpItemType.SecurityType)
                {
                    // Example: for "2 * A - B", A walks back past "*" (adds 1) and the positive
                    // coefficient 2 (skipped) to the start, so its ratio is 1. B meets "-" at
                    // once, so its ratio is -1. For "A - B / C", C collects -1 for "/", skips B,
                    // then adds -1 for "-" and stops, so its ratio is 1.
                    LinkedListNode<ExpItemInfo> preNode = node.Previous;
                    List<int> peibiFactors = new List<int>();
                    while (preNode != null)
                    {
                        if (preNode.Value.ItemType == ExpItemType.OperatorType &&
                            ExpressionParse.IsOperator(preNode.Value.Content))
                        {
                            if (preNode.Value.Content == "+")
                            {
                                peibiFactors.Add(1);
                                break;
                            }
                            if (preNode.Value.Content == "-")
                            {
                                peibiFactors.Add(-1);
                                break;
                            }
                            // Any other recognised operator does not end the scan: "*" contributes
                            // 1, anything else, such as "/", contributes -1.
                            peibiFactors.Add(preNode.Value.Content == "*" ? 1 : -1);
                        }
                        else if (preNode.Value.ItemType == ExpItemType.CoefficientType)
                        {
                            double valueNum;
                            // Only a coefficient that parses as negative flips the sign and ends
                            // the scan; positive or unparseable coefficients are passed over.
                            if (double.TryParse(preNode.Value.Content, out valueNum) && valueNum < 0)
                            {
                                peibiFactors.Add(-1);
                                break;
                            }
                        }
                        preNode = preNode.Previous;
                    }

                    int peibi = CalculatePeiBi(peibiFactors);
                    // The first occurrence of a security fixes its ratio; later occurrences in the
                    // same expression do not overwrite it.
                    if (!_dicSecurityPeibi.ContainsKey(itemInfo.Security))
                    {
                        _dicSecurityPeibi[itemInfo.Security] = peibi;
                    }
                }
            }

            return _dicSecurityPeibi;
        }

        /// <summary>
        /// Adds or overwrites entries. Because a non-empty cache stops GetPeibiDic from computing,
        /// securities not passed here get no ratio when this is called before GetPeibiDic.
        /// </summary>
        public void UpdatePeibiDic(Dictionary<Security,int> peibiDic)
        {
            foreach (var kv in peibiDic)
            {
                _dicSecurityPeibi[kv.Key] = kv.Value;
            }
        }

        /// <summary>
        /// A null security is ignored; a second price for the same security replaces the first.
        /// </summary>
        public void AddSecurityPrice(Security security, double price)
        {
            if (security == null)
            {
                return;
            }
            _dicSecurityPrice[security] = price;
        }

        /// <summary>
        /// Fails with an empty string when no prices are set or when any security in the expression
        /// has no price. Otherwise each security is replaced by its price, formatted in the current
        /// culture, and the other items are added verbatim. For example, "IF1706-IF1709" at 3500
        /// and 3480 gives "3500-3480".
        /// </summary>
        public bool TryGetPriceInfixExp(out string priceExp)
        {
            priceExp = string.Empty;
            StringBuilder expStringBuilder = new StringBuilder();
            if (!_dicSecurityPrice.Any())
            {
                return false;
            }

            foreach (var itemInfo in ExpItems)
            {
                if (itemInfo.ItemType == ExpItemType.SecurityType)
                {
                    double securityPrice;
                    if (_dicSecurityPrice.TryGetValue(itemInfo.Security, out securityPrice))
                    {
                        expStringBuilder.Append(securityPrice);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    expStringBuilder.Append(itemInfo.Content);
                }
            }
            priceExp = expStringBuilder.ToString();
            return true;
        }

        #endregion

        #region 服务端特定解析规则  arbitrage 转 diy

        /// <summary>
        /// Tokens containing ':' are read as market:code:factor, and the factor is stored as the
        /// ratio as given. A security token with fewer than three parts or a non-integer factor
        /// stops loading and keeps the items read so far. Tokens that are not an operator, a
        /// bracket or a number are skipped.
        /// </summary>
        private void LoadData(string prefixExp)
        {
            if (string.IsNullOrEmpty(prefixExp))
            {
                return;
            }
            var infixs = ExpressionParse.PrefixToInfix(prefixExp.Split(',').ToList());
            if (infixs == null)
            {
                return;
            }
            foreach (var infix in infixs)
            {
                //是合约
                if (infix.Contains(":"))
                {
                    string[] securityInfos = infix.Split(':');
                    if (securityInfos.Length < 3)
                    {
                        return;
                    }
                    int factor;
                    if (!int.TryParse(securityInfos[2], out factor))
                    {
                        return;
                    }
                    Market market = Market.Parse(securityInfos[0]);
                    string code = securityInfos[1];
                    // Zhengzhou codes are turned into their display form using server time before
                    // the security is built.
                    if (market.IsZhengZhouFutures())
                    {
                        code = CodeConvert.GetDisplayCode(code, DateTimeService.ServerTime);
                    }
                    Security itemSecurity = new Security(market, code);
                    ExpItemInfo itemInfo = new ExpItemInfo{ItemType = ExpItemType.SecurityType, Security = itemSecurity, Content = code};
                    AddItem(itemInfo);
                    if (!_dicSecurityPeibi.ContainsKey(itemSecurity))
                    {
                        _dicSecurityPeibi[itemInfo.Security] = factor;
                    }
                }
                //是符号
                else if (ExpressionParse.IsOperator(infix) || ExpressionParse.IsBracket(infix))
                {
                    ExpItemInfo itemInfo = new ExpItemInfo{ItemType = ExpItemType.OperatorType, Content = infix};
                    AddItem(itemInfo);
                }
                else
                {
                    double valueNum;
                    //是系数
                    if(double.TryParse(infix, out valueNum))
                    {
                        ExpItemInfo itemInfo = new ExpItemInfo{ItemType = ExpItemType.CoefficientType, Content = infix};
                        AddItem(itemInfo);
                    }
                }
            }
        }

        /// <summary>
        /// No factors means nothing signed the security, as at the start of the expression, so the
        /// ratio is 1. Otherwise the factors are multiplied, e.g. [-1, -1] gives 1.
        /// </summary>
        private static int CalculatePeiBi(List<int> peibiFactor)
        {
            //如果默认，则为 : 1
            if (!peibiFactor.Any())
            {
                return 1;
            }
            if (peibiFactor.Count == 1)
            {
                return peibiFactor.First();
            }
            int result = 1;
            foreach (var factor in peibiFactor)
            {
                result *= factor;
            }
            return result;
        }

        #endregion
    }
}
