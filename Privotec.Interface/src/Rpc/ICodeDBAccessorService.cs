/*
 * Looks up CodeModel records by code or by ProductClass synchronously, or by key asynchronously.
 */
using Flight.Base;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privotec.Interface.Rpc
{
    public interface ICodeDBAccessorService
    {
        CodeModel GetCodeModel(string code);

        List<CodeModel> GetCodeModelsByProductClass(ProductClass productClass);

        Task<List<CodeModel>> GetCodeModelByKeyAsync(string key);
    }
}
