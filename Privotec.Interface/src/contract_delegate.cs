/*
 * Callback that passes field values for each security, keyed by Field, plus the current block.
 */
using Privotec.Core;
using System.Collections.Generic;

namespace Privotec.Interface
{
    public delegate void futures_handler(Dictionary<Security, Dictionary<Field, object>> data, Block current_block);

}
