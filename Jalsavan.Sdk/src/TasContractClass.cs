/*
 * Caches the TAS contract securities fetched from the data center and answers whether a given
 * security is among them. GetCacheTasContractSecutiry loads on first use and again whenever the
 * cache is empty. IsTasContract only reads the current cache, so it returns false until a load has
 * succeeded.
 */
using Privotec.Core;
using Privotec.Util;

namespace Jalsavan.Sdk;

public class TasContractClass
{
    private static TasContractClass _instance;

    public static TasContractClass Getinstance()
    {
        if (_instance == null)
        {
            _instance = new TasContractClass();
        }

        return _instance;
    }

    private List<Security> _mainContractSecurities = new();

    private TasContractClass()
    {
    }

    ///<summary>
    /// 获取TAS合约列表
    ///</summary>
    public async Task<List<Security>> GetCacheTasContractSecutiry()
    {
        // An empty list triggers a request, so a failed or empty load is retried on every call.
        if (_mainContractSecurities.Count == 0)
        {
            await GetTasContract();
        }

        return _mainContractSecurities;
    }


    private async Task GetTasContract()
    {
        try
        {
            var sortArgs = new SortArgs(0, 0, SortOrder.Descending, (Field)QuoteFields.full_code);
            var data = await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.TasSecurities.id, sortArgs);
            var tasReplyData = new SortedCollectionReplyData(data, sortArgs);
            // The cache is replaced as a whole; if the request throws, the previous list stays and
            // only a log line is written.
            _mainContractSecurities = tasReplyData.securities;
            LogHelper.Quote.LogInfo("加载TAS合约");
        }
        catch (Exception e)
        {
            LogHelper.Quote.LogInfo("TAS合约加载失败：" + e.Message);
        }
    }

    public bool IsTasContract(Security security)
    {
        // This is a linear search that relies on Security's equality, and it never triggers a
        // load.
        return _mainContractSecurities.Contains(security);
    }
}
