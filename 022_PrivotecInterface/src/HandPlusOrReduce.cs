namespace Privotec.Interface
{
    /// <summary>
    /// A key that adds Hands lots to the volume box, or takes them away.
    /// </summary>
    public class HandPlusOrReduce : KeyboardConfig
    {
        public HandPlusOrReduceType HandPlusOrReduceEnum { get; set; } = HandPlusOrReduceType.None;

        public int Hands { get; set; } = 1;
    }
}
