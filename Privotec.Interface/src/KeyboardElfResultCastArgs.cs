using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// What the keyboard helper (keyboard elf) hands on: the chosen security and, for list results,
    /// the securities of that list.
    /// </summary>
    public class KeyboardElfResultCastArgs
    {
        public Security NewSecurity { get; set; }

        /// <summary>The chosen security, as Product.IntelligenceTrade's contract grid reads it.</summary>
        public Security new_security => NewSecurity;

        public List<Security> ListSecurity { get; set; }

        /// <summary>
        /// Where the request came from, which decides how the receiver handles it.
        /// </summary>
        public WhereFromType FromType { get; set; }
    }
}
