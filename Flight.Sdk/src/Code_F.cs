/*
 * Turns a futures, option or spread contract code into a comparable identity. The constructor
 * calls GetVarietyCode, which reduces the code to a letter-only variety key and, along the way,
 * sets ProductClass, FutureSymbol, OptionSide and ExecutePrice. That key is looked up in
 * QuerySupport.VarietyInfos to find the exchange. For CZCE contracts, GetCZCESymbol splits the
 * code into a three-digit-year InstrumentId, used for equality and hashing, and a four-digit
 * display code shown to users. As a result, both spellings of one contract compare equal.
 */
using Flight.API;
using Flight.Base;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Util;
using System;
using System.Text.RegularExpressions;

namespace Flight.Sdk
{
    /// <summary>
    /// 一套合约可能对应多个交易所
    /// 如大连商品期货，如 豆粕商品期货，每个公司对应的交易所代码可能不同
    /// 改代码为了统一豆粕的期货代码
    /// </summary>
    public class Code_F
    {
        #region 属性
        /// <summary>
        /// 合约代码
        /// </summary>
        public string InstrumentId { get; private set; } = string.Empty;

        /// <summary>
        /// Set by GetVarietyCode during construction to Options or MutipLeg; the constructor reads
        /// it right after that parse.
        /// </summary>
        public ProductClass ProductClass { get; private set; } = ProductClass.Futures;

        /// <summary>
        /// Filled by the constructor when the variety is known; otherwise the Exchange getter
        /// resolves it on read.
        /// </summary>
        private Exchange_F _exchange;
        /// <summary>
        /// 交易所
        /// </summary>
        public Exchange_F Exchange
        {
            get
            {
                // While the field holds Empty, every read repeats the lookup, so a code built
                // before its variety was registered can resolve later; a still-missing key leaves
                // it Empty.
                if (_exchange == Exchange_F.Empty)
                {
                    string varietyCode = GetVarietyCode();
                    if (QuerySupport.VarietyInfos.ContainsKey(varietyCode))
                        _exchange = QuerySupport.VarietyInfos[varietyCode].Market;
                }
                return _exchange;
            }
            set
            {
                // Assigning Empty makes the next read repeat the VarietyInfos lookup.
                _exchange = value;
            }
        }
        #endregion

        #region 方法

        /// <summary>
        /// 合约类（代码，交易所代码）
        /// </summary>
        /// <param name="code"></param>
        public Code_F(string code)
        {
            // Must be set before GetVarietyCode, which parses _displayCode rather than the
            // parameter.
            _displayCode = code;

            //获取品种
            _varietyCode = GetVarietyCode();
            // The key keeps the '-' option prefix, so options are looked up under their own entry,
            // e.g. '-CF' rather than 'CF'.
            if (!QuerySupport.VarietyInfos.TryGetValue(_varietyCode, out VarietyInfo varietyInfo))
            {
                // Returning here keeps the raw code as InstrumentId, so unresolved codes still
                // compare and hash by their own text.
                InstrumentId = code ?? string.Empty;
                return; //商品期权都有对应的期货，根据远期代码获取真实交易所
            }
            _exchange = varietyInfo.Market;
            // Only single-leg CZCE contracts are rewritten; spreads and every other exchange keep
            // the raw code as InstrumentId.
            if (_exchange == Exchange_F.CZCE && ProductClass != ProductClass.MutipLeg)
            {
                if (ProductClass == ProductClass.Options)
                {
                    // With server month 2406, 'CF2501C5000' and 'CF501C5000' both map their future
                    // part to 'CF501', so both get InstrumentId 'CF501C5000' and display
                    // 'CF2501C5000'.
                    InstrumentId = GetCZCESymbol(FutureSymbol, out string fuDisplayCode) + OptionSide.ToString() + ExecutePrice.ToString();
                    _displayCode = fuDisplayCode + OptionSide.ToString() + ExecutePrice.ToString();
                }
                else
                {
                    // The out argument overwrites _displayCode: at 2406, 'CF501' gets display
                    // 'CF2501', and 'CF2501' keeps its display while its InstrumentId becomes
                    // 'CF501'.
                    InstrumentId = GetCZCESymbol(code, out _displayCode);
                }
            }
            else
            {
                InstrumentId = code;
            }
        }

        /// <summary>
        /// Returns the three-digit trading code and outputs the four-digit display code; characters
        /// that are neither letters nor digits stay in both regex parts.
        /// </summary>
        private string GetCZCESymbol(string futureCode, out string displayCode)
        {
            string czceTradeCode = futureCode;
            displayCode = futureCode;

            string symbol = Regex.Replace(futureCode, "[0-9]", "");//品种代码
            string monthstr = Regex.Replace(futureCode, "[a-z]", "", RegexOptions.IgnoreCase);//月份数字

            // A parse failure leaves month at 0, and exactly 1000 matches neither branch; both
            // then return the code unchanged for trading and display.
            if (int.TryParse(monthstr, out int month) && month < 1000)
            {
                int.TryParse(DateTimeService.ServerTime.ToString("yyMM"), out int currMonth);
                // Adds the current year's decade: 501 + 2406/1000*1000 = 2501.
                month += currMonth / 1000 * 1000;
                // A month already past rolls into the next decade: at 2406, '301' gives 2301,
                // which is earlier, so 3301.
                if (month < currMonth) month += 1000;
                displayCode = symbol + month.ToString();
            }
            else if (month > 1000)
            {
                // Drops the first year digit: month string '2501' gives 'CF' + '501'.
                czceTradeCode = symbol + monthstr.Substring(1, 3);
            }
            return czceTradeCode;
        }

        /// <summary>
        /// 花生油 AOF2005 6_A23150
        /// 判断错误的代码对象 代码为空，交易所未知
        /// </summary>
        public bool IsBad
        {
            get
            {
                // Reads the Exchange property so the lookup runs first; SH and SZ count as bad
                // just like an unresolved exchange or empty display code.
                return string.IsNullOrEmpty(_displayCode) || Exchange == Exchange_F.Empty || Exchange == Exchange_F.SH || Exchange == Exchange_F.SZ
                    ;
            }
        }

        /// <summary>
        /// 错误的合约代码
        /// </summary>
        public static readonly Code_F _badValue = new Code_F("");

        /// <summary>
        /// Any string converts, so passing a plain string builds a new instance and repeats the
        /// parse and lookup.
        /// </summary>
        public static implicit operator Code_F(string code_string)
        {
            return new Code_F(code_string);
        }


        /// <summary>
        /// 代码显示
        /// </summary>
        /// <returns></returns>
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
        /// <summary>
        /// 获取品种代码标识 ag2008
        /// </summary>
        /// <returns></returns>
        public string GetVarietyCode()
        {
            // A non-empty cache skips the parse, so option fields set by the first call are not
            // touched again.
            if (!string.IsNullOrEmpty(_varietyCode))
            {
                return _varietyCode;
            }
            if (string.IsNullOrEmpty(_displayCode))
            {
                return string.Empty;
            }
            // 跨期套利，根据空格+符号获取跨期套利代码
            if (_displayCode.Contains(" ") && _displayCode.Contains("&"))
            {
                // Spreads need both a space and '&'; GetLegSymbol relies on that space being
                // present.
                ProductClass = ProductClass.MutipLeg;
                // Keeps everything but digits, e.g. 'SP m2305&m2309' gives 'SP m&m'.
                _varietyCode = Regex.Replace(_displayCode, "[0-9]", "");
                return _varietyCode;
            }

            for (int i = 0; i < _displayCode.Length; i++)
            {
                char chr = _displayCode[i];
                // Any character above 128 ends the parse with an empty key.
                if (chr > 128)
                {
                    return string.Empty; //不是合法的期货品种代码
                }

                // Only an uppercase C or P at index 3 or later marks an option, so leading letters
                // like the C of 'CF' stay in the key. For 'm2305-C-3000', the C at index 6 gives
                // key '-m', FutureSymbol 'm2305' and ExecutePrice 3000.
                if (i >= 3 && (chr == 'C' || chr == 'P')) //各个期货公司的看涨大小写均不相同
                {
                    _varietyCode = '-' + _varietyCode;
                    ProductClass = ProductClass.Options;
                    FutureSymbol = _displayCode.Substring(0, i).Trim('-');
                    if (double.TryParse(_displayCode.Substring(i + 1).Trim('-'), out double p))
                    {
                        ExecutePrice = p;
                    }
                    OptionSide = chr == 'C' ? OptionSide.C : OptionSide.P;
                    // Skips adding the C or P letter to the key.
                    continue;
                }
                if ((chr >= 'A' && chr <= 'Z') || (chr >= 'a' && chr <= 'z'))
                {
                    _varietyCode += chr;
                }
            }
            // 'sc2406TAS' resolves to 'sc'; every 'TAS' in the key is removed.
            _varietyCode = _varietyCode.Replace("TAS", ""); //个股配对代码
            return _varietyCode;
        }

        /// <summary>
        /// 获取期货品种代码
        /// </summary>
        /// <returns>期货代码</returns>
        public string GetFutureVarietyCode()
        {
            // Drops the option marker: '-CF' becomes 'CF'.
            return GetVarietyCode().TrimStart('-');
        }

        /// <summary>
        /// 郑州期权标的代码 CF301 
        /// </summary>
        public string FutureSymbol { get; private set; }

        /// <summary>
        /// 期权行权方向 期权的类型,C是看涨,P是看跌
        /// </summary>
        public OptionSide OptionSide { get; set; }

        /// <summary>
        /// 期权行权价格 
        /// </summary>
        public double ExecutePrice { get; private set; }

        /// <summary>
        /// 获取品种中文名称,沪金1805 >> 黄金
        /// </summary>
        /// <returns></returns>
        public string GetVarietyChineseName()
        {
            string varietyCode = GetVarietyCode();
            // Uses the key with any '-' prefix, so options resolve through their own entry; an
            // unknown key yields an empty name.
            if (!QuerySupport.VarietyInfos.ContainsKey(varietyCode)) return string.Empty;

            return QuerySupport.VarietyInfos[varietyCode].Name;
        }

        /// <summary>
        /// 获取商品期权,期货名称
        /// </summary>
        /// <returns></returns>
        public string GetChineseName()
        {
            if (ProductClass == ProductClass.Options || ProductClass == ProductClass.MutipLeg)
            {
                return _displayCode;
            }
            // Variety name followed by the non-letter part of the display code, e.g. '2008' for
            // 'ag2008'.
            string chinese_name = GetVarietyChineseName() + GetTimeStr();
            if (IsTAS())
                return chinese_name + "TAS";
            return chinese_name;
        }

        /// <summary>
        /// 获取代码中的数字部分,如 豆油1611 的时间部分是 1611
        /// </summary>
        /// <returns></returns>
        public string GetTimeStr()
        {
            if (string.IsNullOrEmpty(_displayCode))
            {
                return string.Empty;
            }
            // Removes only letters, so separators such as '-' or spaces stay in the result.
            return Regex.Replace(_displayCode, "[a-z]", "", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// 是否是个股期权代码 
        /// </summary>
        /// <returns></returns>
        public bool IsTAS()
        {
            if (_displayCode.EndsWith("TAS"))
                return true;
            return false;
        }

        /// <summary>
        /// 获取个股期权标的代码
        /// </summary>
        /// <returns></returns>
        public string GetTASFutureSymbol()
        {
            // Replace strips every 'TAS' occurrence, not only the trailing one.
            if (InstrumentId.EndsWith("TAS"))
                return InstrumentId.Replace("TAS", "");
            return this.InstrumentId;
        }

        /// <summary>
        /// 获取期权,期货的腿代码
        /// </summary>
        /// <returns></returns>
        public string GetLegSymbol(int index)
        {
            string leg = null;
            if (ProductClass == ProductClass.MutipLeg)
            {
                // A spread always has a space, so index 1 exists; 'SP m2305&m2309' gives legs
                // 'm2305' and 'm2309'.
                var legs = InstrumentId.Split(' ')[1].Split(new char[] { '&' });
                if (index >= 0 && index < legs.Length)
                {
                    leg = legs[index];
                }
            }
            // Null for an out-of-range index or any code that is not a spread.
            return leg;
        }

        /// <summary>
        /// Used for parsing and display; CZCE construction may replace it with the four-digit form.
        /// </summary>
        private string _displayCode;   //显示代码
        private string _varietyCode = string.Empty; //品种代码
        #endregion

        #region 相等比较
        /// <summary>
        /// 复写相等方法,向量基于合约代码判相
        /// 支持 dictionary 对Key值
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj is Code_F)
            {
                var code = obj as Code_F;
                // Compares InstrumentId alone, so CZCE display variants of one contract are equal
                // and share a dictionary key.
                return this.InstrumentId == code.InstrumentId;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Hashes the same field Equals compares; a null id hashes to 0.
            return InstrumentId?.GetHashCode() ?? 0;
        }

        #endregion
    }
}
