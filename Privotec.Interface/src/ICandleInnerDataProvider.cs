/*
 * Adds cache access to the outer providers. GetPartialCacheData returns field values keyed by time
 * and reports its range through two out indices. The other members expose the x axis, security,
 * rights and kline period.
 */
using System;
using System.Collections.Generic;
using Privotec.Core;
using Privotec.Interface.DataProvider;

namespace Privotec.Interface
{
    public interface ICandleInnerDataProvider : ICandleOuterDataProvider, IBaseOuterDataProvider
    {
        Dictionary<DateTime, Dictionary<Field, FieldValue>> GetPartialCacheData(int MoreCount, out int firstIndex, out int lastindex);

        int IndexOfFirstKlineInCache { get; }

        DateTimeDiscreteAxis GetXAxis();

        Security curSecurity { get; set; }

        RightArgs RightOpt { get; }

        Period KlinePeriod { get; }
    }
}
