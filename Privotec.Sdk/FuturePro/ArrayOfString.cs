using System.Collections.Generic;

namespace Privotec.Sdk.FuturePro
{
    /// <summary>
    /// A saved list of names (PopupIndicators).
    /// </summary>
    public class ArrayOfString
    {
        public List<string> Strings { get; set; }
    }
}
