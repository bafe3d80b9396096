/*
 * Turns flat string-keyed records from the trading back end into the program's typed models, and
 * turns order side and offset back into the back end's codes. Each Get* builder reads most keys
 * with the dictionary indexer, so a missing required key throws KeyNotFoundException. A few keys
 * are read with TryGetValue and are left unset when absent. Builders that carry an exchange
 * resolve it with GetExchange first and pass it to GetSymbol, because only CZCE codes are
 * rewritten. Names and reject messages go through DecodeBase64, and all members are static with no
 * shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Flight.Base;
using System.Globalization;
using Privotec.Util;
using System.Text.RegularExpressions;
using System.Collections.Concurrent;

namespace Flight.TradeCore.Simulation
{
    /// <summary>
    /// Declares no fields, so every conversion works only from its arguments.
    /// </summary>
    class SimTradeConvert
    {   
        /// <summary>
        /// Leaves codes of every exchange except CZCE unchanged. A CZCE code is shortened with
        /// GetFutureSymbol, either whole or, for codes longer than six characters that match the
        /// pattern, only in its leading letters-and-digits part.
        /// </summary>
        public static string GetSymbol(string code, Exchange_F exchange)
        {
            if (exchange == Exchange_F.CZCE)
            {
                if (code.Length > 6)
                {
                    // The first group is letters then digits. The second is optional letters then
                    // digits. Because the second group needs at least one digit, the greedy first
                    // group gives up its last digit when nothing else follows. "SR2405C5000"
                    // splits into "SR2405" and "C5000" and becomes "SR405C5000".
                    Regex reg = new Regex(@"^(\D+\d+)(\D*\d+)$");
                    var mat = reg.Match(code);
                    if (mat.Success)
                    {
                        string head = mat.Groups[1].Value;
                        string tail = mat.Groups[2].Value;

                        return GetFutureSymbol(head) + tail;
                    }
                }
                // Reached for codes of six characters or fewer and for longer codes that do not
                // match. "SR2405" gives "SR405".
                return GetFutureSymbol(code);
            }
            return code;
        }

        /// <summary>
        /// Keeps the code's letters and appends characters 1 to 3 of its digit run, dropping the
        /// first digit. "SR2405" has digits "2405", keeps "405", and returns "SR405". With fewer
        /// than four digits, Substring throws ArgumentOutOfRangeException.
        /// </summary>
        static string GetFutureSymbol(string code)
        {
            // Despite its name, this variable holds the code with every letter removed, that is,
            // the digits. The next line removes the digits to get the letters.
            var letters = Regex.Replace(code, @"[a-z]", "", RegexOptions.IgnoreCase);
            return Regex.Replace(code, @"[0-9]", "", RegexOptions.IgnoreCase) + letters.Substring(1, 3);
        }

        /// <summary>
        /// Copies balance, margin, fee and profit fields one to one. Every key is required.
        /// </summary>
        public static AssetInfo GetAssetInfo(Dictionary<string, string> dic)
        {
            AssetInfo info = new AssetInfo();
            info.Available = dic["available"].ToDouble();
            info.Withdraw = dic["withdraw_quota"].ToDouble();
            info.CloseProfit = dic["close_profit"].ToDouble();     
            info.Premium = dic["exec_royalty"].ToDouble();  
            info.Commission = dic["commission"].ToDouble();
            info.FrozenCommission = dic["frozen_commission"].ToDouble();
            // Not read from the record; every asset is tagged CNY.
            info.Currency = Currency.CNY;
            info.CurrentBalance = dic["balance"].ToDouble();
            info.DropIncome = dic["position_profit"].ToDouble();
            info.Margin = dic["curr_margin"].ToDouble();
            info.FrozenMargin = dic["frozen_margin"].ToDouble();
            info.InBalance = dic["deposit"].ToDouble();
            info.OutBalance = dic["withdraw"].ToDouble();
            info.PreBalance = dic["pre_balance"].ToDouble();
            return info;
        }
      
        public static PositionDetail GetPositionDetail(Dictionary<string, string> dic)
        {
            PositionDetail pos = new PositionDetail();
            pos.Exchange = GetExchange(dic["exchange_id"]);
            DateTime dtOpenDate;
            // If open_date does not parse, OpenDate keeps its default value and no error is
            // raised.
            if (DateTime.TryParse(dic["open_date"], out dtOpenDate))
            {
                pos.OpenDate = dtOpenDate;
            }
            pos.ExecutionID = dic["trade_id"];
            pos.Symbol =GetSymbol(dic["instrument_id"], pos.Exchange);
            // GetPosSide maps any direction other than the two short codes to Long.
            pos.PosSide = GetPosSide(dic["direction"]);
            pos.Volume = dic["volume"].ToInt();
            pos.Margin = dic["margin"].ToDouble();
            pos.OpenPrice = dic["open_price"].ToDouble();

            return pos;
        }

        /// <summary>
        /// Builds an aggregate position and works out how much of today's volume can still be
        /// closed.
        /// </summary>
        public static PositionInfo GetPosition(Dictionary<string, string> dic)
        {
            PositionInfo tradePos = new PositionInfo();
            tradePos.Exchange = GetExchange(dic["exchange_id"]);
            tradePos.Symbol = GetSymbol(dic["instrument_id"],tradePos.Exchange);
            tradePos.PosSide = GetPosSide(dic["posi_direction"]);
            tradePos.Position = dic["position"].ToInt();
            // GetPosSide yields only Long or Short, so exactly one of these two branches sets
            // Frozen. A long position takes its frozen count from short_frozen and a short one
            // from long_frozen.
            if (tradePos.PosSide == PosSide.Long)
            {
                tradePos.Frozen = dic["short_frozen"].ToInt();
            }
            if (tradePos.PosSide == PosSide.Short)
            {
                tradePos.Frozen = dic["long_frozen"].ToInt();
            }
           
            tradePos.TodayPositon = dic["today_position"].ToInt();

            // For SHFE and INE, today's closable volume is today's volume less the frozen volume,
            // floored at zero. Today 5 with frozen 2 gives 3, and frozen 7 gives 0.
            if (tradePos.Exchange == Exchange_F.SHFE || tradePos.Exchange == Exchange_F.INE)
            {
                tradePos.TodayEnablePosition = Math.Max(0, tradePos.TodayPositon - tradePos.Frozen);
            }
            else
            {
                // On other exchanges, frozen volume is counted against yesterday's lots first, and
                // only the excess reduces today's. Take position 10 and today 4, so yesterday is
                // 6. Frozen 8 exceeds 6 and gives 10 - 8 = 2. Frozen 3 does not and gives 4.
                tradePos.TodayEnablePosition = tradePos.Frozen > (tradePos.Position - tradePos.TodayPositon) ? tradePos.Position - tradePos.Frozen : tradePos.TodayPositon;
            }

            tradePos.Margin = dic["use_margin"].ToDouble();
            tradePos.DropIncome = dic["close_profit_by_date"].ToDouble();
            tradePos.OpenAvgPrice = dic["open_cost"].ToDouble();
            tradePos.HoldAvgPrice = dic["position_cost"].ToDouble();
            tradePos.DropIncomeFloat = dic["close_profit_by_trade"].ToDouble();
            return tradePos;
        }

        /// <summary>
        /// Builds an order from the order record. Its status depends on both order_status and
        /// order_submit_status.
        /// </summary>
        public static OrderInfo GetOrderInfo(Dictionary<string, string> dic)
        {
            OrderInfo info = new OrderInfo();
            info.Exchange = GetExchange(dic["exchange_id"]);
            info.Symbol = GetSymbol(dic["instrument_id"],info.Exchange);
            info.Offset = GetOffset(dic["comb_offset_flag"]);
            info.OrderSide = GetOrderSide(dic["direction"]);
            info.Status = ConvertOrderStatus(dic["order_status"],dic["order_submit_status"]);
            if (info.Status == OrderStatus.Rejected)
            {
                // status_msg is decoded only for rejected orders, so Note stays unset for every
                // other status.
                info.Note = DecodeBase64(dic["status_msg"]);
            }
            info.Price = dic["limit_price"].ToDouble();
            info.Quantity = dic["volume_total_original"].ToInt();
            info.Filled = dic["volume_traded"].ToInt();
            DateTime dtOrderTime;
            if (DateTime.TryParse(dic["insert_time"], out dtOrderTime))
            {
                info.OrderTime = dtOrderTime;
            }
            info.OrderID = dic["order_sys_id"];
            // Orders use the exchange-side order id as both OrderID and ConfirmID.
            info.ConfirmID = info.OrderID;

            return info;
        }

        /// <summary>
        /// Builds a fill record. Date, time, profit and commission are optional in effect, while
        /// the ids, prices and codes are required.
        /// </summary>
        public static TransactionInfo GetTradeInfo(Dictionary<string, string> dic)
        {
            TransactionInfo tradeInfo = new TransactionInfo();
            tradeInfo.Exchange = GetExchange(dic["exchange_id"]);
            tradeInfo.Symbol = GetSymbol(dic["instrument_id"],tradeInfo.Exchange);
            tradeInfo.Offset = GetOffset(dic["offset_flag"]);
            tradeInfo.OrderSide = GetOrderSide(dic["direction"]);
            tradeInfo.Price = dic["price"].ToDouble();
            tradeInfo.Volume = dic["volume"].ToInt();

            DateTime dtOpenDate;
            // Date and time are joined with a single space and must match this exact pattern. If
            // they do not, ExecutionTime stays at its default.
            if (DateTime.TryParseExact(dic["trade_date"] + ' ' + dic["trade_time"], "yyyy-MM-dd HH:mm:ss",
                CultureInfo.CurrentCulture, DateTimeStyles.None, out dtOpenDate))
            {
                tradeInfo.ExecutionTime = dtOpenDate;
            }

            // close_profit and commission may be absent, and the fields then keep their defaults.
            string closeProfit;
            if(dic.TryGetValue("close_profit",out closeProfit))
            {
                tradeInfo.CloseProfit = closeProfit.ToDouble();
            }
            
            string fee;
            if (dic.TryGetValue("commission", out fee))
            {
                tradeInfo.Fee = fee.ToDouble();
            }


            tradeInfo.OrderID = dic["order_sys_id"];
            tradeInfo.ExecutionID = dic["trade_id"];
            // For fills, ConfirmID mirrors the trade id, not the order id.
            tradeInfo.ConfirmID = tradeInfo.ExecutionID;
            return tradeInfo;
        }

        public static ContractInfo GetContractInfo(Dictionary<string, string> dic)
        {
            ContractInfo contractInfo = new ContractInfo();
            contractInfo.Exchange = GetExchange(dic["exchange_id"]);
            contractInfo.Symbol = GetSymbol(dic["instrument_id"], contractInfo.Exchange);
            // The instrument name arrives encoded and is decoded to UTF-8 text.
            contractInfo.ContractName = DecodeBase64(dic["instrument_name"]);
            contractInfo.LongMarginRatio = dic["long_margin_ratio"].ToDouble();
            contractInfo.ShortMarginRatio = dic["short_margin_ratio"].ToDouble();
            contractInfo.Lots = dic["volume_multiple"].ToInt();
            contractInfo.PricStep = dic["price_tick"].ToDouble();
            // Hyphens are removed and the remaining digits are read as one integer, so a
            // hyphenated year-month-day string becomes a compact yyyyMMdd number. The same rule
            // applies to the four date fields below.
            contractInfo.CreateDate = dic["create_date"].Trim().Replace("-","").ToInt();
            contractInfo.OpenDate = dic["open_date"].Trim().Replace("-", "").ToInt();
            contractInfo.ExpireDate = dic["expire_date"].Trim().Replace("-", "").ToInt();
            contractInfo.StartDelivDate = dic["start_deliv_date"].Trim().Replace("-", "").ToInt();
            contractInfo.EndDelivDate = dic["end_deliv_date"].Trim().Replace("-", "").ToInt();

            // Fixed to Futures regardless of the record's contents.
            contractInfo.ProductClass = ProductClass.Futures;

            return contractInfo;
        }

        /// <summary>
        /// Copies the by-money and by-volume commission ratios for open, close and close-today.
        /// </summary>
        public static ContractCommision GetContractCommision(Dictionary<string, string> dic)
        {
            ContractCommision contractCommision = new ContractCommision();
            contractCommision.Exchange = GetExchange(dic["exchange_id"]);
            contractCommision.Symbol = GetSymbol(dic["instrument_id"],contractCommision.Exchange);
            contractCommision.OpenRatioByMoney = dic["open_ratio_by_money"].ToDouble();
            contractCommision.OpenRatioByVolume = dic["open_ratio_by_volume"].ToDouble();
            contractCommision.CloseRatioByMoney = dic["close_ratio_by_money"].ToDouble();
            contractCommision.CloseRatioByVolume = dic["close_ratio_by_volume"].ToDouble();
            contractCommision.CloseTodayRatioByMoney = dic["close_today_ratio_by_money"].ToDouble();
            contractCommision.CloseTodayRatioByVolume = dic["close_today_ratio_by_volume"].ToDouble();
            return contractCommision;
        }

        /// <summary>
        /// Unlike the other builders, this reads no exchange and stores instrument_id as given,
        /// without the CZCE rewrite in GetSymbol.
        /// </summary>
        public static ContractMargin GetContractMargin(Dictionary<string, string> dic)
        {
            ContractMargin contractMargin = new ContractMargin();
            contractMargin.Symbol = dic["instrument_id"];
            contractMargin.LongMarginRatioByMoney = dic["long_margin_ratio_by_money"].ToDouble();
            contractMargin.LongMarginRatioByVolume = dic["long_margin_ratio_by_volume"].ToDouble();
            contractMargin.ShortMarginRatioByMoney = dic["short_margin_ratio_by_money"].ToDouble();
            contractMargin.ShortMarginRatioByVolume = dic["short_margin_ratio_by_volume"].ToDouble();
            return contractMargin;
        }

        /// <summary>
        /// Only bank_id is required. The account and encoded name are set only when present.
        /// </summary>
        public static ContractBank GetContractBank(Dictionary<string, string> dic)
        {
            ContractBank bank = new ContractBank();
            bank.BankID = dic["bank_id"];

            string account;
            if (dic.TryGetValue("bank_account", out account))
            {
                bank.BankAccount = account;
            }
     
            string bankName;
            if (dic.TryGetValue("bank_name", out bankName))
            {
                bank.BankName = DecodeBase64(bankName);
            }
          
            return bank;
        }

        /// <summary>
        /// Builds a bank transfer record. Its status is derived from error_id alone.
        /// </summary>
        public static TransferSerial GetTransfer(Dictionary<string,string> dic)
        {
            TransferSerial trans = new TransferSerial();
            trans.TransferType = GetTransferType(dic["transfer_direction"]);
            DateTime dtTrade;
            if (DateTime.TryParse(dic["trading_day"] + ' ' + dic["trade_time"], out dtTrade))
            {
                trans.TradeTime = dtTrade;
            }
            trans.BankID = dic["bank_id"];
            // The bank name is decoded, while error_msg below is stored as received.
            trans.BankName = DecodeBase64(dic["bank_name"]);
            trans.BankAccount = dic["bank_account"];
            trans.TradeAmount = dic["trade_amount"].ToDouble();
            trans.PlateSerialID = dic["plate_serial"];
            var error_id = dic["error_id"].ToInt();
            // An error_id of 0 means accepted, and any other value means rejected. The number is
            // also kept in ErrorNo.
            trans.EntrustStatus = error_id == 0 ? EntrustStatus.Accept : EntrustStatus.Rejected;
            trans.ErrorNo = error_id;
            trans.ErrorMsg = dic["error_msg"];
            return trans;
        }

        /// <summary>
        /// Maps the three transfer direction codes, and returns Unknown for anything else,
        /// including null.
        /// </summary>
        public static TransferType GetTransferType(string value)
        {
            if (value == "TransDirection_BankToFuture")
                return TransferType.Bank2Stock;
            if (value == "TransDirection_FutureToBank")
                return TransferType.Stock2Bank;
            if (value == "TransDirection_BankBalance")
                return TransferType.BankBalance;

            return TransferType.Unknown;
        }

        public static double GetBankBalance(string value)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (var item in value.Split('&'))
            {
                // Pieces without "=" are skipped. For a piece with more than one "=", only the
                // text between the first and second "=" is kept.
                var lstVal = item.Split('=');
                if (lstVal.Count() >= 2)
                {
                    // Add throws ArgumentException if the same key appears twice in the input.
                    dic.Add(lstVal[0], lstVal[1]);
                }            
            }
            string bandAccount;
            if (dic.TryGetValue("kqje", out bandAccount))
            {
                return bandAccount.ToDouble();
            }
            return 0;
        }

        #region private
        /// <summary>
        /// Only the two short codes give Short, so any other value, including an unknown one, gives
        /// Long.
        /// </summary>
        private static PosSide GetPosSide(string value)
        {
            return ((value == "PosiDirectionType_Short") || (value == "ActionType_SELL"))? PosSide.Short : PosSide.Long;
        }

        /// <summary>
        /// Only the buy code gives Buy, so anything else, including an unknown value, is treated as
        /// Sell.
        /// </summary>
        private static OrderSide GetOrderSide(string value)
        {
            return (value == "ActionType_BUY") ? OrderSide.Buy : OrderSide.Sell;
        }

        /// <summary>
        /// Accepts either the numeric offset code or its named form. Unrecognized values give None.
        /// </summary>
        private static Offset GetOffset(string value)
        {
            switch (value)
            {
                case "0": return Offset.Open;
                case "1": return Offset.Close;
                case "2": return Offset.ForceClose;
                case "3": return Offset.CloseToday;
                case "4": return Offset.CloseYesterday;
                case "5": return Offset.ForceOff;
                case "6": return Offset.LocalForceClose;

                case "OffsetFlagType_Open": return Offset.Open;
                case "OffsetFlagType_Close": return Offset.Close;
                case "OffsetFlagType_ForceClose": return Offset.ForceClose;
                case "OffsetFlagType_CloseToday": return Offset.CloseToday;
                case "OffsetFlagType_CloseYesterday": return Offset.CloseYesterday;
                case "OffsetFlagType_ForceOff": return Offset.ForceOff;
                case "OffsetFlagType_LocalForceClose": return Offset.LocalForceClose;

                default: return Offset.None;
            }
        }

        /// <summary>
        /// Maps the back end's order status, refined by the submit status, to OrderStatus. Any
        /// value not listed returns the initial (OrderStatus)(-1).
        /// </summary>
        private static OrderStatus ConvertOrderStatus(string value, string submitStatus)
        {
            // This cast value is returned unchanged for any status string that none of the
            // branches match.
            var status = (OrderStatus)(-1);

            if (value == "OrderStatusType_ALL_TRADED")
            {
                status = OrderStatus.AllDealed;
            }
            else if (value == "OrderStatusType_PART_TRADED")
            {
                status = OrderStatus.PartialDealed;
            }
            else if (value == "OrderStatusType_INIT")
            {
                status = OrderStatus.New;
            }
            else if (value == "OrderStatusType_PROCESSING")
            {
                status = OrderStatus.New;
            }
            else if (value == "OrderStatusType_READY")
            {
                status = OrderStatus.New;
            }
            else if (value == "OrderStatusType_INVALID")
            {
                status = OrderStatus.Rejected;
            }
            else if (value == "OrderStatusType_PART_CANCELLED")
            {
                // A partly cancelled order is reported as fully cancelled.
                status = OrderStatus.AllCancelled;
            }
            else if (value == "OrderStatusType_ALL_CANCELLED" || value == "OrderStatusType_INTERNAL_CANCELLED")
            {
                // A cancelled order whose submit status is "4", "5" or "6" is reported as Rejected
                // rather than cancelled.
                if (submitStatus == "4" || submitStatus == "5" || submitStatus == "6")
                {
                    status = OrderStatus.Rejected;
                }
                else
                {
                    status = OrderStatus.AllCancelled;
                }
            }
            else if (value == "OrderStatusType_NotTouched")
            {
                status = OrderStatus.New;
            }
            else if (value == "OrderStatusType_Touched")
            {
                status = OrderStatus.New;
            }
            else if (value == "OrderStatusType_Unknown")
            {
                // The unknown status counts as New only when the submit status is "0". Otherwise
                // it falls back to the initial -1 value.
                if (submitStatus == "0")
                {
                    status = OrderStatus.New;
                }
                else
                {
                    status = (OrderStatus)(-1);
                }

            }

            return status;
        }

        /// <summary>
        /// Accepts either a numeric code or the exchange name for each exchange. Unmatched values
        /// give NONE, which GetSymbol passes through unchanged.
        /// </summary>
        private static Exchange_F GetExchange(string value)
        {
            switch (value)
            {
                case "5":
                case "INE":
                    return Exchange_F.INE;

                case "65":
                case "SHFE":
                    return Exchange_F.SHFE;

                case "66":
                case "DCE":
                    return Exchange_F.DCE;

                case "67":
                case "CZCE":
                    return Exchange_F.CZCE;

                case "129":
                case "CFFEX":
                    return Exchange_F.CFFEX;

                // GFEX is recognized only by name, with no numeric code.
                case "GFEX":
                    return Exchange_F.GFEX;

                default: return Exchange_F.NONE;
            }
        }

        /// <summary>
        /// Buy and any other non-Sell value give "1", and Sell gives "2".
        /// </summary>
        public static string ToOrderSide(OrderSide orderSide)
        {
            return orderSide == OrderSide.Sell ? "2" : "1";
        }

        /// <summary>
        /// Gives the same numeric codes that GetOffset reads for Open through CloseYesterday.
        /// </summary>
        public static int ToOffset(Offset offset)
        {
            switch (offset)
            {
                case Offset.Open:
                    return 0;
                case Offset.Close:
                    return 1;
                case Offset.ForceClose:
                    return 2;
                case Offset.CloseToday:
                    return 3;
                case Offset.CloseYesterday:
                    return 4;
                // ForceOff, LocalForceClose and None all fall here and become 0, the Open code. A
                // round trip through GetOffset therefore turns them into Open.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The library decoder returns a byte buffer and reports the valid length through the ref
        /// argument. Only that many bytes are read as UTF-8, so any bytes past the length are
        /// ignored.
        /// </summary>
        public static string DecodeBase64(string encodeText)
        {
            int resultLen = 0;
            var result = Privotec.Util.CryptoUtil.Cryptography.GarvitiaBase64Decode(encodeText, ref resultLen);
            return Encoding.UTF8.GetString(result, 0, resultLen);
        }

        /// <summary>
        /// Builds an option exercise or abandon order. Its status mapping differs from
        /// ConvertOrderStatus.
        /// </summary>
        public static ExecOrderInfo GetExecOrderInfo(Dictionary<string, string> dic)
        {
            ExecOrderInfo info = new ExecOrderInfo();
            info.Exchange = GetExchange(dic["exchange_id"]);
            info.Symbol = GetSymbol(dic["instrument_id"], info.Exchange);
            // Here OrderID comes from order_no and ConfirmID from order_sys_id. In GetOrderInfo
            // both come from order_sys_id.
            info.OrderID = dic["order_no"];
            DateTime dtOrder;
            if (DateTime.TryParse(dic["insert_time"], out dtOrder))
            {
                info.OrderTime = dtOrder;
            }
            info.Quantity = dic["volume_total_original"].ToInt();
            // The hedge flag is fixed and is not read from the record.
            info.HedgeFlag = HedgeFlag.Speculation;
            info.ConfirmID = dic["order_sys_id"];

            string direction = dic["direction"];
            // Only the execute code gives Exec, and any other direction gives Abd.
            info.ActionType = (direction == "ActionType_EXECUTE") ? ActionType.Exec : ActionType.Abd;
            
            // Remains Unknow for every status not listed below, including fully traded and init.
            info.Status = ExecOrderStatus.Unknow;
            string orderStatus = dic["order_status"];
            string submitStatus = dic["order_submit_status"];
            if (orderStatus == "OrderStatusType_PROCESSING" || orderStatus == "OrderStatusType_Touched")
            {
                info.Status = ExecOrderStatus.Sended;
            }
            else if (orderStatus == "OrderStatusType_READY")
            {
                info.Status = ExecOrderStatus.Accepted;
            }
            else if (orderStatus == "OrderStatusType_INVALID")
            {
                info.Status = ExecOrderStatus.Rejected;
            }
            else if (orderStatus == "OrderStatusType_PART_CANCELLED")
            {
                info.Status = ExecOrderStatus.Cancelled;
            }
            else if (orderStatus == "OrderStatusType_ALL_CANCELLED" || orderStatus == "OrderStatusType_INTERNAL_CANCELLED")
            {
                // Uses the same "4", "5", "6" test as ConvertOrderStatus, but here a match gives
                // Cancelled and any other submit status gives Expired.
                info.Status = (submitStatus == "4" || submitStatus == "5" || submitStatus == "6") ? ExecOrderStatus.Cancelled : ExecOrderStatus.Expired;
            }

            return info;
        }

        /// <summary>
        /// Copies royalty and margin figures for an option instrument after resolving its exchange
        /// and symbol.
        /// </summary>
        public static OptionTradeCost GetOptionTradeCost(Dictionary<string, string> dic)
        {
            OptionTradeCost cost = new OptionTradeCost();
            cost.Exchange = GetExchange(dic["exchange_id"]);
            cost.Symbol = GetSymbol(dic["instrument_id"], cost.Exchange);

            cost.Royalty = dic["royalty"].ToDouble();
            cost.FixedMargin = dic["fixed_margin"].ToDouble();
            cost.MiniMargin = dic["mini_margin"].ToDouble();
            return cost;
        }

        #endregion
    }
}
