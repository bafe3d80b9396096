/*
 * Holds connection and exposure flags plus a security name, all readable and writable.
 */
namespace Privotec.Interface
{
    public interface IBelongsConfigurable
    {
        bool IsConnected { get; set; }

        bool IsExposed { get; set; }

        string securityName { get; set; }
    }
}
