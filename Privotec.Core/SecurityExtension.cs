namespace Privotec.Core
{
    /// <summary>Tests on a security in the instance form its callers use.</summary>
    public static class SecurityExtension
    {
        /// <summary>As <see cref="Security.IsNullOrBad(Security)"/>: true for null or a bad security.</summary>
        public static bool IsNullOrBad(this Security security) => Security.IsNullOrBad(security);

        /// <summary>
        /// An over-the-counter fund, whose trade code is looked up in the code table as an
        /// option's is. No market of <see cref="Markets"/> is an OTC-fund market, so no security
        /// is one.
        /// </summary>
        public static bool IsOtcFund(this Security security) => false;
    }
}
