using System.Threading.Tasks;
using Jalsavan.Sdk;
using Privotec.Core;
using Privotec.Interface.Rpc;

namespace Privotec.Sdk
{
    /// <summary>
    /// Futures helpers of the platform SDK that need Jalsavan.Sdk's code tables (so they are built
    /// in Jalsavan.Sdk, in the Privotec.Sdk namespace their callers import).
    /// </summary>
    public static class FutureHelper
    {
        /// <summary>
        /// The code a futures order is sent under: a main-contract code (…9999) becomes the current
        /// main contract, and a contract the code table knows gives its trade code.
        /// </summary>
        public static Task<string> GetFutOrderCode(this Security security)
        {
            if (Security.IsNullOrBad(security))
            {
                return Task.FromResult(string.Empty);
            }
            if (security.Code.ToString().Contains("9999"))
            {
                var main = MainContractClass.Getinstance().GetMainSecurity(security);
                if (!Security.IsNullOrBad(main))
                {
                    security = main;
                }
            }
            var symbol = security.Code.ToString();
            var codeModel = AppService.GetService<ICodeDBAccessorService>()?.GetCodeModel(symbol);
            return Task.FromResult(string.IsNullOrEmpty(codeModel?.TradeCode) ? symbol : codeModel.TradeCode);
        }
    }
}
