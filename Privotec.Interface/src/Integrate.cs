/*
 * Contract with one parameterless method, IntegrateInto, that returns nothing.
 */
namespace Privotec.Interface
{
    public interface Integrate
    {


        void IntegrateInto();
    }
}
