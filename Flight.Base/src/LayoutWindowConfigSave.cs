/*
 * Empty class with no data, so only its type identifies it.
 */
namespace Flight.Base
{
    public class LayoutWindowConfigSave
    {

    }

}
