using System.Collections.Generic;

namespace GalvoLin
{
    /// <summary>
    /// The data a chart module draws from, by item (split values, series data, pointer, ...).
    /// </summary>
    public class ContextData : Dictionary<ContextDataItem, object>
    {
    }
}
