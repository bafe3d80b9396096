namespace Privotec.Api.Web.JalsavanCloud
{
    /// <summary>
    /// The account's cloud storage.
    /// </summary>
    public static class AccountStorage
    {
        /// <summary>
        /// How the names in a storage query are encoded: left as they are, as GBK or as UTF-8.
        /// </summary>
        public enum QueryEncoding
        {
            UnCrypt,
            Gbk,
            GBK = Gbk,
            UFTF8,
        }
    }
}
