/*
 * Exposes a readable and settable linked security.
 */
namespace Privotec.Interface
{
    public interface ILinkSecuritySettable
    {
        Privotec.Core.Security LinkSecurity
        {
            get;
            set;
        }
    }
}
