/*
 * Turns a broker settlement statement into typed records and stores them. The statement is a JSON
 * array of segments, each with an "attr" header list and a "val" row or rows. Parse walks the
 * segments and uses the Type properties a subclass supplies to pick the record class for each
 * known segment title. It fills public fields by matching headers against
 * SettlementDescriptorAttribute names through reflection. The segment whose title contains 交易结算单
 * becomes the SettlementAccount, whose date and currency are stamped into the stored records. Each
 * non-empty record list is re-keyed by CapitalCode, serialized and inserted through
 * AccountAnalyzeDbManager under the account key.
 */
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Flight.Sdk.Business.AccountAnalyze
{
    /// <summary>
    /// 结算单解析
    /// </summary>
    internal abstract class SettlementParse
    {
        /// <summary>账号</summary>
        private readonly string _accountID;
        /// <summary>清算ID</summary>
        private readonly string _qsid;
        /// <summary>委托ID</summary>
        private readonly string _wtid;
        /// <summary>柜台类型</summary>
        private readonly Flight.Base.CounterType _counterType;
        /// <summary>账户信息解析字段描述</summary>
        private const string PARSE_ASSET_FIELD = "资金状况";
        /// <summary>出入金解析字段描述</summary>
        private const string PARSE_BANK_FUTURES_SERIAL_FIELD = "出入金明细";
        /// <summary>平仓解析字段描述</summary>
        private const string PARSE_CLOSE_POSITION_FIELD = "平仓明细";
        /// <summary>成交解析字段描述</summary>
        private const string PARSE_TRADE_FIELD = "成交记录";
        /// <summary>持仓解析字段描述</summary>
        private const string PARSE_POSITION_DETAIL_FIELD = "持仓明细";
        /// <summary>结算单描述</summary>
        private const string PARSE_SETTLEMENT_FIELD = "交易结算单";
        /// <summary>
        /// Record classes a subclass maps to each segment; each needs a public parameterless
        /// constructor for Activator.CreateInstance, and its attributed fields must accept a
        /// string, since every value is set as text.
        /// </summary>
        protected abstract Type AssetType { get; set; }
        protected abstract Type BankSerialType { get; set; }
        protected abstract Type ClosePositionType { get; set; }
        protected abstract Type TradeType { get; set; }
        protected abstract Type PositionDetailType { get; set; }
        /// <summary>
        /// Called once per record after its fields are filled and before it joins the result list,
        /// so a subclass can normalize values there; the ref also allows the instance to be
        /// replaced.
        /// </summary>
        protected abstract void ProcessParseModel(ref Object instance);
        /// <summary>
        /// Currency written onto the account. GetParseModel overwrites it whenever a scanned header
        /// reads 币种, and nothing here resets it, so a value captured in one Parse call carries into
        /// later calls on the same instance.
        /// </summary>
        string _currenycy = "人民币";
        private protected SettlementParse(string accountID, string qsid, string wtid, Flight.Base.CounterType countertype)
        {
            _accountID = accountID;
            _qsid = qsid;
            _wtid = wtid;
            _counterType = countertype;
        }

        /// <summary>
        /// Returns the parsed account, or null when no segment title contains 交易结算单; record lists
        /// are still stored in that case, with a null Date.
        /// </summary>
        public SettlementAccount Parse(string jsonStr)
        {
            // The input must be a top-level JSON array whose children each carry a "segment"
            // string.
            JToken jArray = JsonConvert.DeserializeObject(jsonStr) as JArray;
            // Lists are collected first and written only after the loop, so the account segment
            // may appear anywhere in the array and its date still reaches every record; a repeated
            // segment title replaces the earlier list.
            Dictionary<SettlementType, List<Object>> dictionary = new Dictionary<SettlementType, List<Object>>();
            SettlementAccount account = null;
            foreach (JToken jToken in jArray.Children())
            {
                string segment = jToken["segment"].ToString();
                switch (segment)
                {
                    case PARSE_ASSET_FIELD:
                        List<Object> assetList = GetParseModel(jToken, AssetType);
                        // Empty lists are not stored, so a segment with no rows, or one whose
                        // parsing failed on the first row, produces no database row.
                        if (assetList.Any())
                        {
                            dictionary[SettlementType.Asset] = assetList;
                        }
                        break;
                    case PARSE_BANK_FUTURES_SERIAL_FIELD:
                        List<Object> bankSerialList = GetParseModel(jToken, BankSerialType);
                        if (bankSerialList.Any())
                        {
                            dictionary[SettlementType.BankFuturesSerial] = bankSerialList;
                        }
                        break;
                    case PARSE_CLOSE_POSITION_FIELD:
                        List<Object> closePositionList = GetParseModel(jToken, ClosePositionType);
                        if (closePositionList.Any())
                        {
                            dictionary[SettlementType.ClosePosition] = closePositionList;
                        }
                        break;
                    case PARSE_TRADE_FIELD:
                        List<Object> tradeList = GetParseModel(jToken, TradeType);
                        if (tradeList.Any())
                        {
                            dictionary[SettlementType.TradeDetail] = tradeList;
                        }
                        break;
                    case PARSE_POSITION_DETAIL_FIELD:
                        List<Object> positionDetailList = GetParseModel(jToken, PositionDetailType);
                        if (positionDetailList.Any())
                        {
                            dictionary[SettlementType.PositionDetail] = positionDetailList;
                        }
                        break;
                    default:
                        // Any unmatched title containing 交易结算单 is the account header; ZhuBi
                        // becomes "0" when the title also contains 逐笔 and "1" otherwise.
                        if (segment.Contains(PARSE_SETTLEMENT_FIELD))
                        {
                            account = GetParseAccount(jToken);
                            account.AccountKey = AccountAnalyzeDbManager.Instance.GetAccountKey(_accountID, _qsid, _wtid);
                            account.ZhuBi = segment.Contains("逐笔") ? "0" : "1";
                        }
                        break;
                }
            }

            // Currency is applied after the loop, so it reflects the last 币种 value scanned in any
            // segment; the account row is inserted before the record rows.
            if (account != null && !string.IsNullOrEmpty(_currenycy))
            {
                account.Currency = _currenycy;
                AccountAnalyzeDbManager.Instance.InsertAccount(account);
            }

            foreach (var item in dictionary)
            {
                if (item.Value != null && item.Value.Any())
                {
                    // The regex removes CR, LF and every space in the serialized text, including
                    // spaces inside values, so a value "A B" is stored as "AB".
                    string json = ConvertToCapitalFormat(item.Value, account).ToString();
                    json = Regex.Replace(json, @"[\r\n ]", "");
                    // The key is looked up again for each list, with the same three identifiers
                    // used for the account.
                    SettlementDBModel model = new SettlementDBModel()
                    {
                        AccountKey = AccountAnalyzeDbManager.Instance.GetAccountKey(_accountID, _qsid, _wtid),
                        Date = account?.Date,
                        Content = json
                    };
                    AccountAnalyzeDbManager.Instance.Insert(item.Key, model);
                }
            }

            return account;
        }

        /// <summary>
        /// 解析出各字段的数据
        /// </summary>
        /// <param name="jToken"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private List<Object> GetParseModel(JToken jToken, Type type)
        {
            // Builds one instance of the type per row. When the first child of "val" is an array,
            // "val" is a list of rows; otherwise "val" itself is one row. Each attributed field
            // takes the value at the index of the first header whose normalized text equals its
            // SettleFieldName, and unmatched fields stay null. Example: attr ["合约代码","手数"] with
            // val [["a","2"],["b","5"]] yields two records whose 手数 field is "2" and then "5".
            List<Object> objects = new List<Object>();
            // Any exception, such as a row shorter than the header list, is logged, and the
            // records completed so far are returned.
            try
            {
                JToken attrJToken = jToken["attr"];
                JToken valJToken = jToken["val"];

                //获取当前类的字段
                FieldInfo[] fieldInfos = type.GetFields();

                List<JToken> tokenLists = new List<JToken>();

                var firstValue = valJToken.Children().FirstOrDefault();
                if (firstValue is JArray)
                {
                    tokenLists.AddRange(valJToken.Children());
                }
                else
                {
                    tokenLists.Add(valJToken);
                }

                foreach (var item in tokenLists)
                {
                    object instance = Activator.CreateInstance(type);
                    foreach (FieldInfo field in fieldInfos)
                    {
                        //获取当前字段的AttributeUsageAttribute
                        object[] customAttributes = field.GetCustomAttributes(typeof(SettlementDescriptorAttribute), false);
                        //已添加过滤器
                        if (customAttributes != null && customAttributes.Any())
                        {
                            SettlementDescriptorAttribute attr = (SettlementDescriptorAttribute)customAttributes[0];
                            // Headers are rescanned for every field, so one row costs fields ×
                            // headers comparisons.
                            for (int i = 0; i < attrJToken.Children().Count(); i++)
                            {
                                string attrDesc = attrJToken.Children().ElementAt(i).ToString();
                                attrDesc = Regex.Replace(attrDesc, @"[^一-\u9fa5*]", "");
                                string val = item.Children().ElementAt(i).ToString();
                                // A 币种 header updates the shared currency from the current row
                                // whether or not it matches this field, as long as the scan
                                // reaches it before breaking on a match.
                                if (attrDesc == "币种")
                                {
                                    _currenycy = val;
                                }
                                if (attr.SettleFieldName == attrDesc)
                                {
                                    field.SetValue(instance, val);
                                    break;
                                }
                            }
                        }
                    }
                    ProcessParseModel(ref instance);
                    objects.Add(instance);
                }
            }
            catch (Exception ex)
            {
                Privotec.Util.LogHelper.Trade.LogInfo("GetParseModel error: " + ex.ToString());
            }

            return objects;
        }

        /// <summary>
        /// 账户信息处理
        /// </summary>
        /// <param name="jToken"></param>
        /// <returns></returns>
        private SettlementAccount GetParseAccount(JToken jToken)
        {
            // Reads the account segment as a single row of attr/val pairs matched by index and
            // takes only 客户名称 and 日期. Headers are compared as given here, without the
            // normalization GetParseModel applies.
            SettlementAccount account = null;
            try
            {
                JToken attrJToken = jToken["attr"];
                JToken valJToken = jToken["val"];
                account = new SettlementAccount();
                for (int i = 0; i < attrJToken.Children().Count(); i++)
                {
                    string attrDesc = attrJToken.Children().ElementAt(i).ToString();
                    string val = valJToken.Children().ElementAt(i).ToString();
                    if (attrDesc == "客户名称")
                    {
                        account.AccountName = val;
                    }
                    if (attrDesc == "日期")
                    {
                        // For SFIT counters a value in yyyy.MM.dd form is rewritten as yyyyMMdd;
                        // for any other counter, or a value not in that form, the text is stored
                        // unchanged.
                        if (_counterType == Flight.Base.CounterType.SFIT 
                            && DateTime.TryParseExact(val, "yyyy.MM.dd", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime sfitDate))
                        {
                            account.Date = sfitDate.ToString("yyyyMMdd");
                        }
                        else
                        {
                            account.Date = val;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // On failure the exception is logged and the partly filled account is returned, or
                // null if the failure came before it was created.
                Privotec.Util.LogHelper.Trade.LogError("GetParseAccount exception:" + ex.ToString());
            }
            return account;
        }

        /// <summary>
        /// 转为资金账号下方便数据检索格式（key为描述性名称）
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private JArray ConvertToCapitalFormat(List<Object> list, SettlementAccount account)
        {
            // Produces one JSON object per record, keyed by each attributed field's CapitalCode,
            // and leaves out fields whose CapitalCode is empty. The 统计日期 and 币种 columns are taken
            // from the account rather than the row, so records share the account's date and
            // currency, and both are null when account is null.
            List<JObject> objs = new List<JObject>();
            foreach (Object item in list)
            {
                JObject obj = new JObject();
                Type type = item.GetType();
                //获取当前类的字段
                FieldInfo[] fieldInfos = type.GetFields();
                foreach (FieldInfo field in fieldInfos)
                {
                    //获取当前字段的AttributeUsageAttribute
                    object[] customAttributes = field.GetCustomAttributes(typeof(SettlementDescriptorAttribute), false);
                    //已添加过滤器
                    if (customAttributes != null && customAttributes.Any())
                    {
                        SettlementDescriptorAttribute attr = (SettlementDescriptorAttribute)customAttributes[0];
                        var instanceVal = field.GetValue(item);
                        //未转换前字段名称必须为中文
                        if (!string.IsNullOrEmpty(attr.CapitalCode))
                        {
                            if (attr.SettleFieldName == "统计日期")
                            {
                                obj[attr.CapitalCode ?? ""] = account?.Date;
                            }
                            else if (attr.SettleFieldName == "币种")
                            {
                                obj[attr.CapitalCode ?? ""] = account?.Currency;
                            }
                            else
                            {
                                obj[attr.CapitalCode ?? ""] = instanceVal?.ToString();
                            }
                        }
                    }
                }

                objs.Add(obj);
            }

            JArray resArray = new JArray(objs);
            return resArray;
        }
    }
}
