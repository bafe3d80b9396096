using System;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// Hands the purchase pages' callbacks (an order placed, the paid-result page asked for) to the
    /// services that opened them.
    /// </summary>
    public class WebCallBackBusinessManager
    {
        public static WebCallBackBusinessManager Instance { get; } = new WebCallBackBusinessManager();

        /// <summary>
        /// A page placed an order: its id and the business it is for.
        /// </summary>
        public event Action<string, WebCallBackBusinessKey> SetOrderHandler;

        /// <summary>
        /// A page asks for the paid result of the business's order.
        /// </summary>
        public event Action<WebCallBackBusinessKey> OpenPaidResultHandler;
    }
}
