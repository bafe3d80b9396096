/*
 * Plain data classes shaped like a JSON response: a code and message, plus a data block with a
 * current timestamp and a list of products, each holding an sid and a deadTimestamp.
 */
using Privotec.Api.Quotes;
using Privotec.Util;
using System.Collections.Generic;
using System.Text.Json;
using System.Security.Cryptography;
using Flight.Base;
using System.Net.NetworkInformation;
using Privotec.Sdk;
using System.Text.Json.Serialization;

namespace Privotec.BusinessModule
{
    public class Level2AuthenticationModel
    {
        /// <summary>
        /// By default System.Text.Json matches property names case-sensitively, so these lower-case
        /// names must equal the JSON keys exactly.
        /// </summary>
        public int code { get; set; }
        public string msg { get; set; }
        public DataItem data { get; set; }
    }

    public class DataItem
    {
        public long currentTimestamp { get; set; }
        public List<productsItem> products { get; set; }
    }

    public class productsItem
    {
        public string sid { get; set; }
        public long deadTimestamp { get; set; }
    }


}
