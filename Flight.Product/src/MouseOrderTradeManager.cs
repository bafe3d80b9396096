using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flight.Product
{
    /// <summary>
    /// The mouse order's saved layout (MouseOrderConfigModel through the config accessor): the
    /// ladder's columns in order, and the futures dashboard's fields.
    /// </summary>
    public static class MouseOrderTradeManager
    {
        public static List<MouseOrderColumnType> GetMouseOrderSettingItems()
        {
            var text = AppService.ConfigAccessor.GetProperty((MouseOrderConfigModel s) => s.MouseOrderColumns) ?? string.Empty;
            return text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.TryParse(s.Trim(), out var v) && Enum.IsDefined(typeof(MouseOrderColumnType), v) ? (MouseOrderColumnType?)v : null)
                .Where(c => c.HasValue).Select(c => c.Value).Distinct().ToList();
        }

        public static string GetKeyDataString()
        {
            return AppService.ConfigAccessor.GetProperty((MouseOrderConfigModel s) => s.FutureDashKeys);
        }
    }
}
