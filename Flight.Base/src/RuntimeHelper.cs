namespace Flight.Base
{
    /// <summary>
    /// Stand-in for the runtime that the compiled code calls in place of its hidden literal
    /// strings. The hidden strings are unknown and are not recovered here: each method
    /// returns no string (null). Guid.ToString(null) then takes the default format; a
    /// string.Format over C() throws ArgumentNullException.
    /// </summary>
    internal static class RuntimeHelper
    {
        internal static string C()
        {
            return null;
        }

        internal static string D()
        {
            return null;
        }
    }
}
