/*
 * Lets a caller read and assign a component's LimitUpperType setting.
 */
namespace Privotec.Interface
{
    public interface ISetGridType
    {
        LimitUpperType limitUpperType { get; set; }
    }
}
