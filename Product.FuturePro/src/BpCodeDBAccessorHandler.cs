/*
 * Resolves code models through a remote ICodeDBAccessorService proxy fetched once per instance,
 * keeping single-code answers in a thread-safe per-instance cache; product-class and key lookups
 * go to the proxy on every call, uncached.
 */
using System.Collections.Concurrent;
using Flight.Base;
using Privotec.Interface.Rpc;

namespace Product.FuturePro
{
    /// <summary>
    /// Code-table lookups in a window process: the data process's code DB answers; each code's
    /// model is cached here once found.
    /// </summary>
    public class BpCodeDBAccessorHandler : ICodeDBAccessorService
    {
        private readonly ICodeDBAccessorService _remote = DataProcessService.Get<ICodeDBAccessorService>();

        private readonly ConcurrentDictionary<string, CodeModel> _codeModels = new ConcurrentDictionary<string, CodeModel>();

        public CodeModel GetCodeModel(string code)
        {
            // Null or empty codes return null with no remote call, which also keeps a null key out
            // of the dictionary.
            if (string.IsNullOrEmpty(code))
                return null;
            if (_codeModels.TryGetValue(code, out var model))
                return model;
            model = _remote.GetCodeModel(code);
            // Only a non-null model with a non-empty Code is cached, so a miss is asked remotely
            // again on the next call.
            if (model != null && !string.IsNullOrEmpty(model.Code))
                _codeModels[code] = model;
            return model;
        }

        public List<CodeModel> GetCodeModelsByProductClass(ProductClass productClass) => _remote.GetCodeModelsByProductClass(productClass);

        public Task<List<CodeModel>> GetCodeModelByKeyAsync(string key) => _remote.GetCodeModelByKeyAsync(key);
    }
}
