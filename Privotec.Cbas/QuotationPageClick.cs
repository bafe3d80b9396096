namespace Privotec.Cbas
{
    /// <summary>
    /// Usage-telemetry action codes of the quote page's clicks, as 018's main chart group sends them.
    /// The commit holds no value for them: each has a distinct one of its own.
    /// </summary>
    public enum QuotationPageClick
    {
        QuotationS = 1,
        QuotationKeyPart = 2,
    }
}
