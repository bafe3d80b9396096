/*
 * Field-type tags for building requests. ReqFieldType names the kinds, and HSFieldType gives each
 * kind a distinct sbyte code.
 */
using System;

namespace Flight.TradeCore
{
    public enum ReqFieldType
    {
        String = 0,
        Char = 1,
        Double = 2,
        Int = 3,
        Raw = 4
    }

    public static class HSFieldType
    {
        public const sbyte CHAR = 67;
        public const sbyte DOUBLE = 70;
        public const sbyte INT = 73;
        public const sbyte RAW = 82;
        public const sbyte STRING = 83;
    }
}
