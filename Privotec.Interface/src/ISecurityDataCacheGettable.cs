/*
 * Exposes a read-only cache that maps each security to its Field values, stored as untyped
 * objects.
 */
using System;
using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface
{
    //表格有缓存的数据
    public interface ISecurityDataCacheGettable
    {
        Dictionary<Security, Dictionary<Field, Object>> SecurityFieldDataCache
        {
            get;
        }
    }
}
