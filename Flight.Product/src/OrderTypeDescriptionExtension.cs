using Flight.Base;
using System;
using System.Linq;
using EnumExtension = Privotec.Util.EnumExtension;

namespace Flight.Product
{
    /// <summary>
    /// The order type a price box shows by its description (the text EnumExtension.GetDescription
    /// gives, as the arbitrage order board fills its price choices).
    /// </summary>
    public static class OrderTypeDescriptionExtension
    {
        /// <summary>
        /// The order type whose description is the text; None (no price type) when none is.
        /// </summary>
        public static OrderType GetOrderType(this string description)
        {
            return Enum.GetValues(typeof(OrderType)).Cast<OrderType>().Where(t => EnumExtension.GetDescription(t) == description).DefaultIfEmpty(OrderType.None).First();
        }
    }
}
