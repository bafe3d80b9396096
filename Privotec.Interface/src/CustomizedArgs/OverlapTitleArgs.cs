/*
 * Chart event arguments for an overlay title: its type, the overlaid security, the title text
 * lines and a brush key. All are get-only, and the BadSecurity initializer is always overwritten
 * by the constructor's security.
 */
using Privotec.Core;
using Privotec.Interface;
using System.Collections.Generic;

namespace Privotec.Interface.CustomizedArgs
{
    public class OverlapTitleArgs : ChartEventArgs
    {
        public OverlapTitleType overlapTitleType { get; }

        public Security security { get; } = Security.BadSecurity;

        public List<string> titleMsg { get; }

        public string brushKey { get; }

        public OverlapTitleArgs(OverlapTitleType overlapTitleType, Security security, List<string> titleMsg, string brushKey)
        {
            this.overlapTitleType = overlapTitleType;
            this.security = security;
            this.titleMsg = titleMsg;
            this.brushKey = brushKey;
        }
    }
}
