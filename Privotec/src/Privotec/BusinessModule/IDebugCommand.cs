/*
 * Defines a debug command that is identified by a code and can run silently.
 */
namespace Privotec.BusinessModule
{
    public interface IDebugCommand
    {
        void Excute(bool silent = false);
        PrivotecDebugCode code { get; }
    }
}
