/*
 * Extends ITickOuterDataProvider with tick caches keyed by DateTime, each mapping Field to
 * FieldValue, plus the x-axis; the partial read also returns its first and last indices.
 */
using Privotec.Core;
using Privotec.Interface.DataProvider;
using System;
using System.Collections.Generic;

namespace Privotec.Interface
{
    public interface ITickInnerDataProvider : ITickOuterDataProvider
    {
        Dictionary<DateTime, Dictionary<Field, FieldValue>> GetAllTickDataCacheDic();

        Dictionary<DateTime, Dictionary<Field, FieldValue>> GetPartialCacheData( int MoreCount , out int firstIndex ,out int lastindex);

        DateTimeDiscreteAxis GetXAxis();
    }
}
