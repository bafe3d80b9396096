/*
 * Both classes are empty and hold no data beyond their type.
 */
namespace Flight.Base
{
    public class OnlinedArg
    {

    }

    public class OfflinedArg
    {

    }
}
