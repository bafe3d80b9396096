/*
 * A plain record of a trade group's settings as auto-properties. Nothing is checked, and unset
 * values keep their type defaults.
 */
using System;

namespace Flight.Base
{
    public class TradeGroup
    {
        public string GroupID { get; set; }

        public string GroupName { get; set; }

        public int Sequence { get; set; }

        public DateTime CreateTime { get; set; }
        public TradeGroupStrategy OrderStrategy { get; set; }
    }
}
