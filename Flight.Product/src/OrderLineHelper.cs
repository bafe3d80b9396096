using Flight.API;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Core;

namespace Flight.Product
{
    /// <summary>
    /// The order line: while a price is being written in an order board (or picked in the mouse
    /// order ladder), the host chart draws it as a line at that price. Each change is sent with
    /// MsgType.OrderLine as "market|code|price"; an empty message takes the line away.
    /// </summary>
    public static class OrderLineHelper
    {
        /// <summary>
        /// Whether the order boards may draw the line now (their price box has the focus).
        /// </summary>
        public static bool CanDrawOrderLine { get; set; }

        /// <summary>
        /// Whether the mouse order ladder may draw the line now (the pointer is over a price).
        /// </summary>
        public static bool MouseOrderCanDrawOrderLine { get; set; }

        public static Security GetCurrentSearchSecurity(Code_F code)
        {
            return code == null || code.IsBad ? Security.BadSecurity : QuerySupport.ConvertSymbolToSecurity(code.InstrumentId);
        }

        public static void StartOrderLineDrawing(Security security, string price)
        {
            if (!(CanDrawOrderLine || MouseOrderCanDrawOrderLine) || security == null || security.IsBad || !double.TryParse(price, out var value))
            {
                return;
            }
            ApiController.Instance.SendAsync(MsgType.OrderLine, $"{security.Market}|{security.Code}|{value}");
        }

        public static void StopOrderLineDrawing()
        {
            CanDrawOrderLine = false;
            ApiController.Instance.SendAsync(MsgType.OrderLine, string.Empty);
        }

        public static void StopMouseOrderLineDrawing()
        {
            MouseOrderCanDrawOrderLine = false;
            ApiController.Instance.SendAsync(MsgType.OrderLine, string.Empty);
        }
    }
}
