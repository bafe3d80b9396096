using System.Collections.Generic;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Privotec.Core;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The keyboard elf's search: the securities whose code or name matches the typed key, as the
    /// quote service finds them (DataCenterWrap's security query), in its order. Blank keys find
    /// nothing and send no query.
    /// </summary>
    public static class KeyboardElfSearch
    {
        public static async Task<List<CodeListItem>> Search(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return new List<CodeListItem>();
            }
            return new CodeListReplyData(await DataCenterWrap.RequestQuerySecuritiesV2(key.Trim())).data;
        }
    }
}
