/*
 * Attribute that tags a code element with a capital code and a settlement field name, both fixed
 * at construction; only one is allowed per element, and it is inherited.
 */
using System;
using System.Linq;

namespace Jalsavan.Sdk
{
    [AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = false)]
    public class SettlementDescriptorAttribute : System.Attribute
    {
        public string CapitalCode { get; private set; }
        public string SettleFieldName { get; private set; }
        public SettlementDescriptorAttribute(string capitalCode, string settleFieldName)
        {
            this.CapitalCode = capitalCode;
            this.SettleFieldName = settleFieldName;
        }
    }
}
