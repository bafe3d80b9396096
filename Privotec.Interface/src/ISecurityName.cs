/*
 * Holds a readable and settable security name string.
 */
namespace Privotec.Interface
{
    public interface ISecurityName
    {
        string SecurityName { get; set; }
    }
}
