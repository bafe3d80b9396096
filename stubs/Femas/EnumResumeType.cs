// Stand-in for Femas.EnumResumeType (Femas trading API wrapper): how a topic is resumed.
namespace Femas
{
    public enum EnumResumeType
    {
        Restart = 0,
        Quick = 2
    }
}
