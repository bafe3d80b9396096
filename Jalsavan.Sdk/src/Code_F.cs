/*
 * Models a futures, option or combination contract code and derives its trade symbol, display
 * code, exchange, variety and option fields. Init stores the raw code and exchange, then calls
 * GetVarietyCode, which asks the code database for a CodeModel and otherwise parses the text
 * through SetOptionData. Init then fills InstrumentId from the CodeModel or from local rules,
 * including CZCE year-digit handling in GetCZCESymbol. Equality and hashing use only InstrumentId
 * and Exchange, and Exchange resolves lazily from the variety table while it is still NONE.
 */
using System;
using System.Text.RegularExpressions;
using Flight.Base;
using Privotec.Interface.Rpc;
using Privotec.Util;



namespace Jalsavan.Sdk
{
    public class Code_F
    {
        string _displayCode;
        Exchange_F _exchange;
        /// <summary>
        /// Shared instance built from an empty code; its empty display code makes IsBad true.
        /// </summary>
        public static readonly Code_F BadValue = new Code_F("");

        public string InstrumentId { get; private set; } = string.Empty;

        public ProductClass ProductClass { get; private set; } = ProductClass.Futures;

        string _varietyCode = string.Empty;

        public Code_F(string code)
        {
            Init(code, Exchange_F.NONE);
        }

        public Code_F(string code, Exchange_F exchange)
        {
            Init(code, exchange);
        }

        private void Init(string code, Exchange_F exchange)
        {
            _displayCode = code;
            _exchange = exchange;
            // Must run after _displayCode and _exchange are set, because GetVarietyCode reads
            // both. It may also fill CodeModel, ProductClass, the exchange and the option fields
            // used below.
            _varietyCode = GetVarietyCode();
            //以下代码仅初始化本地
            string strSheningExt = string.Empty;
            //股指
            //通过代码系统中的MarketCode
            if (CodeModel != null)
            {
                InstrumentId = CodeModel.TradeCode;
                this._displayCode = CodeModel.DisplayCode;

                if (CodeModel.ProductClass == ProductClass.Options || CodeModel.ProductClass == ProductClass.StockOption)
                {
                    // For options the underlying comes from the database record rather than from
                    // parsing the code.
                    this.TargetContract = CodeModel.Subject;
                }
            }
            else
            {
                // Without a database record, a known variety fixes the exchange. An unknown one
                // keeps the raw code as InstrumentId and, if no exchange was given, derives the
                // exchange from the code.
                if (!VarietyManager.VarietyInfos.TryGetValue(_varietyCode, out VarietyInfo vInfo))
                {
                    InstrumentId = code;
                    if (_exchange == Exchange_F.NONE)
                    {
                        _exchange = QuerySupport.GetStockIndexExchange(code); //代码为空，则说明应该是股票指数，取交易所时需要根据代码判断沪深京
                    }

                }
                else
                {
                    _exchange = vInfo.Market;
                }


                //股指期权，特殊处理对应标的代码
                if (_exchange == Exchange_F.CFFEX && ProductClass == ProductClass.Options)
                {
                    TargetContract = QuerySupport.GetCFFEXOptionTarget(GetFutureVarietyCode());
                }


                if (_exchange == Exchange_F.CZCE && ProductClass != ProductClass.Combination)
                {
                    if (ProductClass == ProductClass.Options)
                    {
                        // Digits are removed to test the letter suffix; a code ending in MSC or
                        // MSP gets an MS marker reinserted after the underlying's symbol.
                        string checkMAC = Regex.Replace(code, "[0-9]", "");
                        if (checkMAC.EndsWith("MSC") || checkMAC.EndsWith("MSP"))
                        {
                            if (checkMAC.Length > 2)
                            {
                                strSheningExt = "MS";
                            }
                        }


                        string symbol, displayCode;
                        // The CZCE option symbol and display code are rebuilt from the
                        // underlying's forms returned by GetCZCESymbol, the optional MS marker,
                        // the side letter and the strike.
                        symbol = GetCZCESymbol(this.TargetContract.InstrumentId, out displayCode);
                        InstrumentId = symbol + strSheningExt + OptionSide.ToString() + ExecutePrice.ToString();
                        _displayCode = displayCode + strSheningExt + OptionSide.ToString() + ExecutePrice.ToString();
                    }
                    else
                    {
                        InstrumentId = GetCZCESymbol(code, out this._displayCode);
                    }
                }
                else
                {
                    InstrumentId = code;
                }

            }
        }

        //郑州期货代码缩进
        private string GetCZCESymbol(string futureCode, out string displayCode)
        {
            string symbol = futureCode;
            displayCode = futureCode;
            string variety = Regex.Replace(futureCode, "[0-9]", "");
            string yearmonth = Regex.Replace(futureCode, "[a-z]", "", RegexOptions.IgnoreCase);
            // CZCE codes use three date digits, and the decade is taken from server time. Example:
            // for SR405 with server yyMM 2403, time 405 becomes 405 + 2000 = 2405. That is not
            // before 2403, so the display code is SR2405 and the symbol stays SR405.
            if (int.TryParse(yearmonth, out int time) && time < 1000)
            {
                int curyearmonth = 0;
                int.TryParse(DateTimeService.ServerTime.ToString("yyMM"), out curyearmonth);
                time += (curyearmonth / 1000) * 1000;
                if (time < curyearmonth)
                {
                    time += 1000;
                }
                displayCode = variety + time.ToString();
            }
            else if (time > 1000)
            {
                symbol = variety + yearmonth.Substring(1, 3);
            }

            return symbol;
        }

        public Exchange_F Exchange
        {
            get
            {
                // When no exchange was given or resolved, the variety table is consulted and the
                // result is cached in _exchange.
                if (_exchange == Exchange_F.NONE)
                {
                    string variety = GetVarietyCode();
                    if (VarietyManager.VarietyInfos.ContainsKey(variety))
                    {
                        _exchange = VarietyManager.VarietyInfos[variety].Market;
                    }
                }

                return _exchange;
            }
            set => _exchange = value;
        }
        /// <summary>
        /// Lets a plain string be used where a Code_F is expected, running the full Init lookup
        /// each time.
        /// </summary>
        public static implicit operator Code_F(string code_string)
        {
            return new Code_F(code_string);
        }

        public bool IsBad
        {
            get
            {
                // With a database record, an empty TradeCode marks the code bad. Otherwise, an
                // empty display code or an unresolved exchange does.
                if (CodeModel != null)
                {
                    if (string.IsNullOrEmpty(CodeModel.TradeCode))
                        return true;
                }
                return string.IsNullOrEmpty(_displayCode) || Exchange == Exchange_F.NONE;
            }
        }

        public override string ToString()
        {
            return _displayCode;
        }

        public string DisplayCode
        {
            get
            {
                return _displayCode;
            }
        }

        public CodeModel CodeModel { get; private set; }
        public string GetVarietyCode()
        {
            // The result is cached, so the database lookup and parsing below run again only while
            // they keep yielding an empty variety.
            if (!string.IsNullOrEmpty(_varietyCode))
            {
                return _varietyCode;
            }

            if (string.IsNullOrEmpty(_displayCode))
            {
                return string.Empty;
            }

            // A database record, when found, decides the product class, exchange, option fields
            // and variety, and the text parsing below is skipped.
            CodeModel = AppService.GetService<ICodeDBAccessorService>().GetCodeModel(_displayCode);
            if (CodeModel != null)
            {
                ProductClass = CodeModel.ProductClass;
                if (!VarietyManager.VarietyInfos.TryGetValue(CodeModel.VarietyCode, out VarietyInfo v))
                {
                    if (_exchange == Exchange_F.NONE)
                    {
                        _exchange = QuerySupport.GetExchangeByMarketCode(CodeModel.MarketCode);
                    }
                }
                else
                {
                    _exchange = v.Market; //某市场下某品种肯定在此Exchange
                }

                if (ProductClass == ProductClass.Options || ProductClass == ProductClass.StockOption)
                {

                    ExecutePrice = CodeModel.ExecutePrice;
                    OptionSide = CodeModel.OptionSide;
                }
                _varietyCode = CodeModel.VarietyCode;
                return _varietyCode;
            }

            // A code containing both a space and '&' is treated as a combination, and its variety
            // is the code with digits removed.
            if (_displayCode.Contains(" ") && _displayCode.Contains("&"))
            {
                this.ProductClass = ProductClass.Combination;
                this._varietyCode = System.Text.RegularExpressions.Regex.Replace(_displayCode, "[0-9]", "");
                return this._varietyCode;
            }

            _varietyCode = SetOptionData(DisplayCode);

            if (!string.IsNullOrEmpty(_varietyCode))
            {
                // Strips TAS and the MS marker so suffixed codes share their base variety; for
                // example, SRMS becomes SR.
                _varietyCode = _varietyCode.Replace("TAS", ""); //把品种代码中的TAS后缀去掉。
                //替换MS
                if (_varietyCode.EndsWith("MS") && _varietyCode.Length > 2)
                {
                    _varietyCode = _varietyCode.Replace("MS", "");
                }
            }

            return _varietyCode;
        }

        private string SetOptionData(string _displayCode)
        {
            // Collects ASCII letters into the variety and treats a C or P at index 3 or later as
            // the option side. Example: for IO2109-C-3600, the letters IO are collected, then the
            // C at index 7 makes the variety -IO, the underlying IO2109, the strike 3600 and the
            // side C. A leading C, as in CF405, stays part of the variety. Any character above 128
            // makes the result empty.
            for (int i = 0; i < _displayCode.Length; ++i)
            {
                char c = _displayCode[i];
                if (c > 128)
                {
                    return string.Empty;
                }

                if (i >= 3 && (c == 'C' || c == 'P'))
                {
                    // The leading '-' marks an option variety; GetFutureVarietyCode trims it to
                    // recover the futures variety.
                    _varietyCode = "-" + _varietyCode;
                    ProductClass = ProductClass.Options;

                    string subject = _displayCode.Substring(0, i).Trim('-');

                    if (subject.EndsWith("MS") && subject.Length > 2)
                    {
                        subject = subject.Replace("MS", "");
                    }

                    // For CFFEX no underlying is built here; Init may set it from
                    // QuerySupport.GetCFFEXOptionTarget.
                    if (_exchange != Exchange_F.CFFEX) //中金所标的目前用不到。先屏蔽
                    {
                        TargetContract = new Code_F(subject);
                    }

                    if (double.TryParse(_displayCode.Substring(i + 1).Trim('-'), out double v))
                    {
                        ExecutePrice = v;
                    }

                    OptionSide = c == 'C' ? OptionSide.C : OptionSide.P;
                }
                else if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z'))
                {
                    _varietyCode += c.ToString();
                }
            }
            return _varietyCode;
        }

        public string GetFutureVarietyCode()
        {
            return GetVarietyCode().TrimStart('-');
        }

        public Code_F TargetContract { get; private set; }

        public OptionSide OptionSide { get; set; }

        public double ExecutePrice { get; private set; }

        public string GetVarietyChineseName()
        {
            string variety = GetVarietyCode();
            if (!VarietyManager.VarietyInfos.ContainsKey(variety))
                return string.Empty;

            return VarietyManager.VarietyInfos[variety].Name;
        }
        public string GetChineseName()
        {
            if (CodeModel != null)
            {
                return CodeModel.Name;
            }

            // Without a database name, options and combinations show their display code. Other
            // codes combine the variety's name with the code's digits, plus TAS when the code ends
            // in TAS.
            if (ProductClass == ProductClass.Options || ProductClass == ProductClass.Combination)
            {
                return _displayCode;
            }
            string name = GetVarietyChineseName() + GetTimeStr();
            if (IsTAS())
            {
                return name + "TAS";
            }

            return name;
        }

        public string GetTimeStr()
        {
            if (string.IsNullOrEmpty(_displayCode))
                return string.Empty;

            // Removes letters only, so for example IO2109-C-3600 gives 2109--3600.
            return Regex.Replace(_displayCode, "[a-z]", "", RegexOptions.IgnoreCase);
        }

        public bool IsTAS()
        {
            if (_displayCode.EndsWith("TAS"))
            {
                return true;
            }
            return false;
        }

        //增加是系列期权, 从CodeModel获取
        public bool IsSerial()
        {
            // Serial options are recognized by market code when a database record exists.
            // Otherwise they are recognized by an MSP or MSC suffix after digits and dashes are
            // removed.
            if (CodeModel != null)
            {
                return CodeModel.MarketCode == Privotec.Core.Markets.ZZSOption.ToString() || CodeModel.MarketCode == Privotec.Core.Markets.DLSOption.ToString();
            }
            else
            {
                string _instrumentId = _displayCode;
                _instrumentId = Regex.Replace(_instrumentId, "[0-9-]", "");
                if (_instrumentId.EndsWith("MSP") || _instrumentId.EndsWith("MSC"))
                {
                    return true;
                }
            }

            return false;
        }

        #region 股票期权

        public bool IsStockOption()
        {
            return CodeModel != null && (CodeModel.MarketCode == Privotec.Core.Markets.SHANGFOption.ToString() || CodeModel.MarketCode == Privotec.Core.Markets.SHENFOption.ToString());
        }

        public bool IsStockOptionSubject()
        {
            return CodeModel != null && (CodeModel.MarketCode == Privotec.Core.Markets.ShanghaiFund.ToString() || CodeModel.MarketCode == Privotec.Core.Markets.ShenzhenFund.ToString());
        }
        #endregion
        public bool IsMaFutures() =>
            CodeModel != null && CodeModel.MarketCode == Privotec.Core.Markets.DaLianAvgFutures.ToString();

        public string GetTASFutureSymbol()
        {
            if (InstrumentId.EndsWith("TAS"))
            {
                return InstrumentId.Replace("TAS", "");
            }

            return InstrumentId;
        }

        public string GetLegSymbol(int index)
        {
            //什么样的symbol格式,比如 "  "为分隔符
            //Fut : "I2109 JM2109" / "ru2109 ru2110"  []
            //Opt : "IO2109-C-3600" / SP 'IO2109-C-3600  IO2109-C-3500'

            string symbol = null;
            // Only combinations have legs. The part after the first space is split on '&', so "SP
            // m2109&m2201" with index 1 gives m2201; any other index or product class gives null.
            if (ProductClass == ProductClass.Combination)
            {
                var list = this.InstrumentId.Split(' ')[1].Split('&');
                if (index >= 0 && index < list.Length)
                {
                    symbol = list[index];
                }
            }

            return symbol;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (obj is Code_F c)
            {
                // Two codes are equal when both the trade symbol and the exchange match; Exchange
                // may resolve lazily during this comparison.
                return InstrumentId == c.InstrumentId && Exchange == c.Exchange;

            }
            return false;
        }

        public override int GetHashCode()
        {
            // Uses the same two members as Equals, so equal codes hash alike.
            return Exchange.GetHashCode() + InstrumentId.GetHashCode();
        }

        public static bool operator ==(Code_F lhs, Code_F rhs)
        {
            // The reference check also covers both sides being null; after it, a single null side
            // means unequal.
            if ((object)lhs == (object)rhs)
            {
                return true;
            }

            if ((object)lhs == null || (object)rhs == null)
            {
                return false;
            }

            //期貨品種加交易所
            return lhs.Exchange == rhs.Exchange && lhs.InstrumentId == rhs.InstrumentId;
        }

        public static bool operator !=(Code_F lhs, Code_F rhs)
        {
            return !(lhs == rhs);
        }
    }
}
