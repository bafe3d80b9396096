/*
 * Offers the same three CodeModel lookups as ICodeDBAccessorService, plus an async code file
 * download and a DeleteUpdateTxt step.
 */
using Flight.Base;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privotec.Interface.Rpc
{
    public interface ICodeDBManagerService
    {
        CodeModel GetCodeModel(string code);

        List<CodeModel> GetCodeModelsByProductClass(ProductClass productClass);

        Task<List<CodeModel>> GetCodeModelByKeyAsync(string key);

        Task DownloadCodeFile();

        void DeleteUpdateTxt();
    }
}
