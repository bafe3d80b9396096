/*
 * Carries one request's data: an integer ID, a business type, broker name and account, an address
 * and loosely typed arguments.
 */
using System.Collections.Generic;

namespace Flight.Sdk.CapturePackage
{
    public class RequestArg
    {
        public int ID { set; get; }
        public Privotec.Util.BusinessType Type { set; get; }
        public string BrokerName { set; get; }
        public string BrokerAccount { set; get; }
        public string Address { set; get; }
        public List<dynamic> Args { set; get; }
    }
}
