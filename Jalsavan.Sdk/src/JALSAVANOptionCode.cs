namespace Jalsavan.Sdk
{
    /// <summary>
    /// One option contract under its data-centre code and its exchange code.
    /// </summary>
    public class JALSAVANOptionCode
    {
        public string JALSAVANCode { get; set; }

        public string ExchangeCode { get; set; }
    }
}
