/*
 * Widget group roles: DefaultType is 0, followed by Receiver and Castor.
 */
namespace Privotec.Interface
{
    public enum WidgetGroupType
    {
        DefaultType,
        Receiver,   //接收者
        Castor      //广播
    }
}
