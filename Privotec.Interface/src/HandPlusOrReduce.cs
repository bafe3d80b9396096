namespace Privotec.Interface
{
    /// <summary>
    /// A key that adds Hands to, or takes them from, the order quantity.
    /// </summary>
    public class HandPlusOrReduce : KeyboardConfig
    {
        public HandPlusOrReduceType HandPlusOrReduceEnum { get; set; }

        public int Hands { get; set; } = 1;
    }
}
