/*
 * Declares an event contract that passes subscribers the series data, keyed by name, whenever
 * intersection results change.
 */
using System.Collections.Generic;

namespace GalvoLin.Abstractions
{
    /// <summary>
    /// 数据改变事件，对象a发生数据改变引发的对象b【intersectchanged】的事件
    /// </summary>
    public delegate void IntersectChangedHandler(Dictionary<string, SeriesData> data);

    public interface IIntersectable
    {
        public event IntersectChangedHandler IntersectChanged;
    }
}
