using System.Collections.Generic;
using Privotec.Core;
using Privotec.UI;

namespace Privotec.Sdk.ModuleModel
{
    /// <summary>
    /// The brush key a quote field's value is shown in: rise above zero, fall below, the neutral
    /// C5 at zero or without a value.
    /// </summary>
    public static class FieldColorKeyCoverter
    {
        public static string Convert(Security security, Field field, Dictionary<Field, object> data)
        {
            if (data == null || !data.TryGetValue(field, out var value) || value == null || value.IsBad())
            {
                return BrushKeys.C5;
            }
            var number = value.ValueAsDouble();
            return number > 0 ? BrushKeys.DataRise : number < 0 ? BrushKeys.DataFall : BrushKeys.C5;
        }
    }
}
