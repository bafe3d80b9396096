using Jalsavan.Sdk;
using Privotec.Core;
using Privotec.Interface.Rpc;

namespace Privotec.Sdk
{
    /// <summary>
    /// Futures helpers of the platform (namespace Privotec.Sdk) that need the code database, so they
    /// are built in Jalsavan.Sdk, where its service is reached.
    /// </summary>
    public static class FutureHelper
    {
        /// <summary>
        /// The code an order for the security is sent under: the contract's trade code in the code
        /// database, or the security's own code when the database does not know it; empty for a
        /// bad security.
        /// </summary>
        public static Task<string> GetFutOrderCode(this Security security)
        {
            return Task.Run(() =>
            {
                if (Security.IsNullOrBad(security))
                {
                    return string.Empty;
                }
                var code = security.Code.ToString();
                var model = AppService.GetService<ICodeDBAccessorService>().GetCodeModel(code);
                return string.IsNullOrEmpty(model?.TradeCode) ? code : model.TradeCode;
            });
        }
    }
}
