/*
 * Holds one readable and settable security.
 */
using Privotec.Core;

namespace Privotec.Interface
{
    public interface ISecurSettable
    {
        Security security
        {
            get;
            set;
        }
    }
}
