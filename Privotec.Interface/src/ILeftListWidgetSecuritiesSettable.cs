/*
 * Raises an event when securities are added to attention, and exposes a flag for the add-attention
 * control.
 */
namespace Privotec.Interface
{
    public interface ILeftListWidgetSecuritiesSettable
    {
        event SecuritiesAddOrDeleteDelegate OnAddSecuritiesAttention;

        bool IsShowAddAttention
        {
            get;
            set;
        }
    }
}
