namespace Privotec.Interface
{
    /// <summary>
    /// A key that multiplies the volume box by Multiple.
    /// </summary>
    public class PlusOrReduceMultiple : KeyboardConfig
    {
        public double Multiple { get; set; }
    }
}
