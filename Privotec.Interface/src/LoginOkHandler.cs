using System.Threading;
using System.Threading.Tasks;

namespace Privotec.Interface
{
    // 外部传进来的登录任务
    public delegate Task LoginOkHandler(CancellationToken token, Task<Task<bool>> isOk, object extend = null);
}
