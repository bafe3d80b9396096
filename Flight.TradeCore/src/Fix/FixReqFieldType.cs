/*
 * Value kinds a request field can carry: string, double or integer.
 */
using System;

namespace Flight.TradeCore.Fix
{
    public enum FixReqFieldType
    {
        String = 0,
        Double = 1,
        Int = 2
    }
}
