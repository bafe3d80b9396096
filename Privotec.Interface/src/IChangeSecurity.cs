/*
 * Exposes one event of type SendSecurityInfoMessage for listeners to subscribe to.
 */
namespace Privotec.Interface
{
    public interface IChangeCodeNotify
    {
        event SendSecurityInfoMessage SendProcessMessage;
    }
}
