/*
 * Callback that reports one security together with a DoWhat value.
 */
using Privotec.Core;

namespace Privotec.Interface
{
    public delegate void SecuritiesAddOrDeleteDelegate(Security security, DoWhat what);
}
