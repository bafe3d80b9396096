namespace Privotec.Interface
{
    /// <summary>
    /// A key that multiplies the order quantity by Multiple.
    /// </summary>
    public class PlusOrReduceMultiple : KeyboardConfig
    {
        public double Multiple { get; set; }
    }
}
