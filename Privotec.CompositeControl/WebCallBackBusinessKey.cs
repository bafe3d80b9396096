namespace Privotec.CompositeControl
{
    /// <summary>
    /// The business a purchase page reports back for.
    /// </summary>
    public enum WebCallBackBusinessKey
    {
        CME,
        Level2Pay,
        Level2PaidResult,
    }
}
