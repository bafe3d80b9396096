namespace Privotec.Interface
{
    public enum MouseOrderGridPlusOrReduce
    {
        /// <summary>
        /// None is 0 and means no quantity change is asked for.
        /// </summary>
        None     = 0,
        Plus     = 1,
        Reduce   = 2,

        // Callers' names for the members above.
        Up = Plus,
        Down = Reduce
    }
}
