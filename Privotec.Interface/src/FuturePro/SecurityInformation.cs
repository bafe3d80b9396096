/*
 * Pairs a security with a name string and a whereFrom string, all set by the constructor and
 * settable afterwards.
 */
using Privotec.Core;

namespace Privotec.Interface.FuturePro
{
    public class SecurityInformation
    {
        public SecurityInformation(Security security, string sName, string whereFrom)
        {
            this.security = security;
            this.sName = sName;
            this.whereFrom = whereFrom;
        }
        public Security security { get; set; }

        public string sName { get; set; }

        public string whereFrom { get; set; }
    }
}
