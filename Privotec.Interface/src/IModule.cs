/*
 * Gives a module a read-only string widget key.
 */
namespace Privotec.Interface
{
    public interface IModule
    {
        string WidgetKey { get; }
    }
}
