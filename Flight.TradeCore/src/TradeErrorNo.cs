/*
 * Integer result codes. Zero means Success and -1 a general error.
 */
namespace Flight.TradeCore
{
    public class TradeErrorNo
    {
        public const int Success = 0;

        public const int NormalError = -1;

        public const int DisConnect = 1;

        public const int ModifyTradePassword = 2;

        public const int ModifyFundPassword = 3;

        public const int ModifyAllPassword = 4;

        /// <summary>
        /// Values from 4100 upward are certificate and PIN errors, kept apart from the small
        /// connection and password codes.
        /// </summary>
        public const int CertSSLConnectError = 4100;

        public const int CertVerifyFailed = 4102;

        public const int CertNotExisted = 4107;

        public const int CertIsExpired = 4108;

        public const int PINIsNotCorrected = 4109;

        public const int PINIsLocked = 4110;
    }
}
