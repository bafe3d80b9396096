/*
 * Adds partial cache reads and value-to-mouse-Y conversion to IBaseOuterDataProvider, with the
 * same signatures as the candle provider's members.
 */
using Privotec.Core;
using System;
using System.Collections.Generic;

namespace Privotec.Interface.DataProvider
{
    public interface ITickOuterDataProvider : IBaseOuterDataProvider
    {
        Dictionary<DateTime, Dictionary<Field, FieldValue>> GetPartialCacheData(int MoreCount = 0);

        bool GetMouseYbyYValue(double YValue, out double mouseY); 
    }
}
