namespace Privotec.Cbas
{
    /// <summary>
    /// Usage-telemetry action codes of the quote page's clicks, as Product.Base's main chart group sends them.
    /// No known values for them (values chosen here): each has a distinct one of its own.
    /// </summary>
    public enum QuotationPageClick
    {
        QuotationS = 1,
        QuotationKeyPart = 2,
    }
}
