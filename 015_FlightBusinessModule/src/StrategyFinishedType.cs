namespace Flight.BusinessModule
{
    /// <summary>
    /// Tells how a strategy came to finish, so that success and error can be told apart from user
    /// action.
    /// </summary>
    public enum StrategyFinishedType
    {
        Successed,
        Error,
        Ended,
        Deleted
    }
}
