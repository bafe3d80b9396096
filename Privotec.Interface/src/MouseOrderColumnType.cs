namespace Privotec.Interface
{
    public enum MouseOrderColumnType
    {
        /// <summary>
        /// Column numbers are fixed, so keep them in step with the grid's column order.
        /// </summary>
        Hang = 0,
        Buy = 1,
        Sell = 2,
        Price = 3,
        Number = 4,
        Volumn = 5,
        Last = 6,

        // Names callers use that match no member above.
        VolumnPrice,

        // Callers' names for the members above.
        LastDeal = Last
    }
}
