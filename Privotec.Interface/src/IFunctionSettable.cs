/*
 * Holds a privotec_function value that callers can read and replace.
 */
using Privotec.Core;

namespace Privotec.Interface
{
    public interface IFunctionSettable
    {
        privotec_function privotec_func { get; set; }
    }
}
