/*
 * Nested server directory in which each company lists counters, each counter lists gateways, and
 * all three levels apply the same IsShow rule to their own is_available value only.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Privotec.Util;
using Privotec.Util.Converter;

namespace Jalsavan.Sdk
{
    public class ServerCompany
    {
        public string company_name { get; set; }
        public string company_id { get; set; }
        public int is_available { get; set; }
        public string app_id { get; set; }
        public string qs_id { get; set; }
        public List<ServerCounter> counter_list { get; set; }

        /// <summary>
        /// An is_available of 1 shows the entry for everyone, 2 shows it only to inner users, and
        /// any other value hides it. Example: 2 with a non-inner user gives false.
        /// </summary>
        public bool IsShow()
        {
            return (is_available == 1 || (is_available == 2 && InnerUser.IsInner()));
        }
    }

    public class ServerCounter
    {
        /// <summary>
        /// sort_id is read through EmptyStringToZeroIntConverter rather than the default int
        /// handling. The counter_id next to it has no converter.
        /// </summary>
        [JsonConverter(typeof(EmptyStringToZeroIntConverter))]
        public int sort_id { get; set; }
        public int counter_id { get; set; }
        public string counter_name { get; set; }
        public string counter_type { get; set; }
        public string auth_code { get; set; }
        public string broker_id { get; set; }
        public int is_available { get; set; }
        public string entrust_way { get; set; }
        public string file_name_with_extension { get; set; }
        public string extension { get; set; }
        public string wt_id { get; set; }
        public string cert_file_key { get; set; }
        public List<ServerApiInfo> gateway_list { get; set; }


        public bool IsShow()
        {
            return (is_available == 1 || (is_available == 2 && InnerUser.IsInner()));
        }
    }

    public class ServerApiInfo
    {
        [JsonConverter(typeof(EmptyStringToZeroIntConverter))]
        public int sort_id { get; set; }
        public int gateway_id { get; set; }

        public string gateway_name { get; set; }
        public string trade_ip { get; set; }
        public string quote_ip { get; set; }
        public string query_ip { get; set; }
        public string display_ip { get; set; }
        public string is_fens { get; set; }
        public int is_available { get; set; }


        public bool IsShow()
        {
            return (is_available == 1 || (is_available == 2 && InnerUser.IsInner()));
        }

    }

}
