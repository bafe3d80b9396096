/*
 * Interface with one parameterless void method, IntegrateInto, for implementers.
 */
namespace Flight.Sdk
{
    public interface Integrate
    {
        void IntegrateInto();
    }
}
