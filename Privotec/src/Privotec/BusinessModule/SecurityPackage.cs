/*
 * Holds one record made of business, operation, suggestion and sent-message strings, plus a
 * result, an analysis type, a response and a subscription. Static helpers turn a `ResultType` into
 * a display label and parse text into an `AnalysisType`.
 */
using Privotec.Core.Data;
using Privotec.Core.Protocols;
using System;
using System.Security;

namespace Privotec.BusinessModule
{
    public class SecurityPackage
    {
        public string _Business;
        public string _Operation;
        public string _Suggestion;
        /// <summary>
        /// Computed on every read from `_Result`, so it always matches the current result.
        /// </summary>
        public string _ResultString
        {
            get
            {
                return ResultTypeToString(this._Result);
            }
        }

        /// <summary>
        /// Any value outside the six listed cases gives an empty string.
        /// </summary>
        public static string ResultTypeToString(ResultType type)
        {
            string typeStr = "";
            switch (type)
            {
                case ResultType.Default:
                    typeStr = "未知";
                    break;
                case ResultType.Error:
                    typeStr = "错误";
                    break;
                case ResultType.Empty:
                    typeStr = "空包";
                    break;
                case ResultType.Abnormal:
                    typeStr = "异常";
                    break;
                case ResultType.Sucess:
                    typeStr = "成功";
                    break;
                case ResultType.Fail:
                    typeStr = "失败";
                    break;
                default:
                    break;
            }
            return typeStr;
        }
        public string _SendMessage = "";


        public ResultType _Result;
        public AnalysisType _Analysis;

        public DataResponse _Response;
        public IPushDoSubcribe _Subcibe;

        public SecurityPackage(string _business, string _operation, string _suggestion, string sendMessage, AnalysisType type = AnalysisType.Unknow)
        {
            this._Business = _business;
            this._Operation = _operation;
            this._Suggestion = _suggestion;
            this._SendMessage = sendMessage;
            this._Analysis = type;
        }
        /// <summary>
        /// This overload sets the subscription but not `_Analysis`, which keeps its default enum
        /// value.
        /// </summary>
        public SecurityPackage(string _business, string _operation, string sendMessage, IPushDoSubcribe subcribe, string _suggestion = "")
        {
            this._Business = _business;
            this._Operation = _operation;
            this._Suggestion = _suggestion;
            this._SendMessage = sendMessage;
            this._Subcibe = subcribe;
        }


        /// <summary>
        /// When parsing fails, `Enum.TryParse` sets `type` to the default value, so both returns
        /// give the same variable. Parsing is case-sensitive, and numeric text parses even when no
        /// member has that number.
        /// </summary>
        public static AnalysisType StringToAnalysisType(string TypeValue)
        {
            AnalysisType type;
            if (Enum.TryParse(TypeValue, out type))
            {
                return type;
            }
            return type;
        }
    }
}
