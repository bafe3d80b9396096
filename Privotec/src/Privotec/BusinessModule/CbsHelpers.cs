/*
 * Reports the current chart settings as status actions through CbasControl. Get_Page_Status_Func
 * lists the pages to report on, and each entry pairs a page with a function that yields status
 * strings. PushStatusData runs every registered function, names each yielded value and sends one
 * status action per value. The two shown entries read ChartShowConfig at the moment of the push,
 * so the reported values follow the live configuration.
 */
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Cbas;
using Privotec.Core;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// Describes one status source: the page it belongs to, the function that yields its values and
    /// how each value is named and sent.
    /// </summary>
    public class Global_Status
    {
        public string page { get; set; }

        public Func<IEnumerator<string>> func { get; set; }
        public string statusName { get; set; }
        /// <summary>
        /// Format string that takes the 1-based position of the yielded value, so one function can
        /// report several numbered statuses; when empty, statusName is used instead.
        /// </summary>
        public string statusNameFormat { get; set; }

        public bool send_as_keyvalue { get; set; }

        public string key { get; set; }
    }

    public class CbsHelpers
    {
        /// <summary>
        /// Registry that PushStatusData walks in list order; neither shown entry sets
        /// statusNameFormat or send_as_keyvalue, so both send their value together with their fixed
        /// statusName.
        /// </summary>
        internal static List<Global_Status> Get_Page_Status_Func = new List<Global_Status>() { 
            new Global_Status(){
                page = PageNames.GlobalPage,
                func = GetKLineTypeStatus,
                statusName = "K线类型"
            },
            new Global_Status{
                page = PageNames.GlobalPage,
                func = GetCountDownConfig,
                statusName = "K线倒计时"
            }
        };

        /// <summary>
        /// Maps the configured KLineTypeName to a display label and yields exactly one value; any
        /// name not matched, including null, falls through to the generic label.
        /// </summary>
        internal static IEnumerator<string> GetKLineTypeStatus()
        {
            string str;
            var kLineTypeName = AppService.ConfigAccessor.Get<ChartShowConfig>(null).KLineTypeName;
            if (kLineTypeName == "AverageKLine") str = "平均K线图";
            else if (kLineTypeName == "SolidKLine") str = "实心K线图";
            else if (kLineTypeName == "AmericanLine") str = "美国线图";
            else if (kLineTypeName == "BaseLineMap") str = "基准线图";
            else if (kLineTypeName == "LinearMap") str = "线线图";
            else str = "普通K线类型";
            yield return str;
        }

        /// <summary>
        /// Yields exactly one value, chosen by whether the chart countdown is switched on in the
        /// config.
        /// </summary>
        internal static IEnumerator<string> GetCountDownConfig()
        {
            string str = "";
            if (AppService.ConfigAccessor.Get<ChartShowConfig>(null).CountDown.CountDownStatus == true)
            {
                str = "K线倒计时已经开启";
            }
            else
            {
                str = "K线倒计时已经关闭";
            }
            yield return str;
        }

        /// <summary>
        /// Names each yielded value by its position and sends it as a status action for the entry's
        /// page.
        /// </summary>
        public static void PushStatusData()
        {
            foreach (Global_Status item in Get_Page_Status_Func)
            {
                var func_result = item.func();
                // Position counter for statusNameFormat: the first value is 1, the second 2, and
                // so on.
                int index = 1;
                while (func_result.MoveNext())
                {
                    string _original_status_name = func_result.Current.ToString();
                    string StatusName = string.IsNullOrEmpty(item.statusNameFormat) ? item.statusName : string.Format(item.statusNameFormat, index);
                    // Entries that send as key-value skip the "-1" check below and send only the
                    // computed status name.
                    if (item.send_as_keyvalue)
                    {
                        var _status_name = new StringBuilder();
                        _status_name.Append(item.key);
                        _status_name.Append("=");
                        _status_name.Append(_original_status_name);

                        CbasControl.SendActionAnywhere(
                            24592,
                            item.page,
                            CbasKeyInput.NoneKey,
                            CbasMouseInput.NoneMouse,
                            CbasBurying.Status,
                            null,
                            new string[] { StatusName }
                        );
                    }
                    else if (_original_status_name != "-1")
                    {
                        CbasControl.SendActionAnywhere(24592, item.page, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.Status, null
                            , new string[] { _original_status_name, StatusName });

                    }
                    index++;
                }
            }
        }

    }
}
