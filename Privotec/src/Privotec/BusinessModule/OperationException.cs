/*
 * Exception that uses the given type's ToString() text as its message.
 */
using System;

namespace Privotec.BusinessModule
{
    public class OperationException : Exception
    {
        public OperationException(OperationExceptionType type) : base(type.ToString())
        {
        }
    }
}
