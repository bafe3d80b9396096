namespace Privotec.Interface
{
    public enum MouseOrderHedgeFlag
    {
        /// <summary>
        /// These values map to the hedge flag sent with the order.
        /// </summary>
        Speculation = 0,
        Hedge       = 1,

        // Callers' names for the members above.
        Hedging = Hedge
    }
}
