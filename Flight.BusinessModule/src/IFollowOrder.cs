/*
 * Contract for types that apply a follow-order configuration.
 */
namespace Flight.BusinessModule
{
    public interface IFollowOrder
    {
        void SetFollowOrderConfig();
    }
}
