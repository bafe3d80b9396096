/*
 * Declares an async initialisation step plus synchronous lookups of ad data by AdOperationType and
 * of the login box image URL.
 */
using System.Threading.Tasks;

namespace Privotec.Interface.Rpc
{
    public interface IAdOperationService
    {
        Task InitOperation();

        AdOperationInfo GetAdOperation(AdOperationType adType);

        string GetLoginBoxImageUrl();
    }
}
