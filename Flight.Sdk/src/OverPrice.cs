/*
 * Holds three string settings: Market starts with a preset non-empty label, while Kind and Value
 * start as null.
 */
using Privotec.Util;

namespace Flight.Sdk
{
    public class OverPrice
    {
        public string Kind { get; set; }

        public string Market { get; set; } = "最新价";

        public string Value { get; set; }
    }
}
