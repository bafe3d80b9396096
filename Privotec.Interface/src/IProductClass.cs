/*
 * Implementers accept a ProductClass value through one method that returns nothing.
 */
using Flight.Base;

namespace Privotec.Interface
{
    public interface IProductClass
    {
        void SetProductClass(ProductClass productClass);
    }
}
