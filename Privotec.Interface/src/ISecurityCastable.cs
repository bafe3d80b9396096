/*
 * Receives a cast security and exposes the current one as read-only.
 */
using Privotec.Core;

namespace Privotec.Interface
{
    public interface ISecurityCastable
    {
        Security security { get; }
        void CastSecurity(Security security);
    }
}
