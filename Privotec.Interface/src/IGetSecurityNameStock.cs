/*
 * Raises a security name as a string through the GetSecurityName event.
 */
namespace Privotec.Interface
{
    public delegate void GetSecurityNameHandle(string securityName);

    public interface IGetSecurityNameStock
    {
        event GetSecurityNameHandle GetSecurityName;
    }
}
