/*
 * Callback that carries a security count and the current Block.
 */
using Privotec.Core;

namespace Privotec.Interface
{
    public delegate void UpdateSecurityLabelHandle(int securityCount, Block currentBlock);
}
