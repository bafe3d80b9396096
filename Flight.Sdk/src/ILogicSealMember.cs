/*
 * Declares a single read-write boolean property for implementing types to expose.
 */
namespace Flight.Sdk
{
    public interface ILogicSealMember
    {
        bool isLogicSealMember { get; set; }
    }
}
