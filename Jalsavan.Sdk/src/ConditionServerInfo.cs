/*
 * Holds a list of address strings and nothing else.
 */
using System.Collections.Generic;

namespace Jalsavan.Sdk
{
    public class ConditionServerInfo
    {
        public List<string> AddressList { get; set; }
    }
}
