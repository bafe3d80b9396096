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
        Deleted,
        // the DIY-arbitrage log's names: a strategy done, ended by hand, ended by hand and deleted
        Finished = Successed, Manual = Ended, ManualRemove = Deleted
    }
}
