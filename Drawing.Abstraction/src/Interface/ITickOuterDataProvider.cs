/*
 * Extends the base data provider for tick charts with cached per-timestamp field values and
 * conversion from a Y value to a mouse position.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Privotec.Core;

namespace Drawing.Abstraction.Interface
{
    public interface ITickOuterDataProvider : IBaseOuterDataProvider
    {

        Dictionary<DateTime, Dictionary<Field, FieldValue>> GetPartialCacheData(int MoreCount = 0);

        bool GetMouseYbyYValue(double YValue, out double mouseY);

    }
}
