/*
 * Two read-write flags choose whether the OK and Cancel buttons are shown.
 */
namespace Privotec.Interface
{
    public interface ITipConfigurarable
    {
        bool ShowOk { get; set; }

        bool ShowCancel { get; set; }
    }
}
