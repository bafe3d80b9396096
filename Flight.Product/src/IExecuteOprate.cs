/*
 * Lists the operation buttons for a symbol's row and runs the chosen one.
 */
using System.Collections.Generic;

namespace Flight.Product
{
    public interface IExecuteOprate
    {
        void ExecuteOprate(string Symbol, OprateButtonType oprateButtonType);
        List<OprateButtonType> GetRowOprateButtonType(string symbol);
    }
}
