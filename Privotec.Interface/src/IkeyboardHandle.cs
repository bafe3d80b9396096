/*
 * Implementers receive each KeyboardElfResultCastArgs result together with its sender.
 */
namespace Privotec.Interface
{
    public interface IkeyboardHandle
    {
        void OnkeyboardHandle(object sender, KeyboardElfResultCastArgs e);
    }
}
