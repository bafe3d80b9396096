namespace Privotec.CompositeControl.WebIntegration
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
