namespace Privotec.Interface
{
    /// <summary>
    /// Interface for objects that hold information about the current big transaction.
    /// </summary>
    public interface IBigTransactionSettable
    {
        /// <summary>
        /// Index of the current big transaction.
        /// </summary>
        int CurrentIndex { get; set; }
    }
}
