/*
 * Plain data record for one captured request/response package, with timing, size, account, company
 * and counter details.
 */
using Privotec.UI;
using Privotec.Util;
using System;
using System.IO.Compression;
using System.Windows;
namespace Flight.Product.CapturePackage
{
    internal class PackageModel
    {
        public int ID { get; set; }
        public int RequestID { get; set; }

        public DateTime Time { get; set; }

        public String Account { get; set; }
        public string CompanyName { get; set; }
        public string CounterType { get; set; }
        public string Address { get; set; }

        /// <summary>
        /// RequestArg and Result are typed object, so they can hold any argument or response type.
        /// </summary>
        public Object RequestArg { get; set; }
        public string Status { get; set; }
        public Object Result { get; set; }



        public string ResponseDelay { get; set; }

        public int Size { get; set; }

        public PackageType Type { get; set; }
        public string BUName { get; set; }


    }
}
