/*
 * Chart event argument with get-only properties for an overlay title entry: an OverlapTitleType,
 * the overlaid security, its title text lines and a colour brush key, all fixed by the
 * constructor.
 */
using Drawing.Abstraction.Interface;
using Privotec.Api.Quotes;
using Privotec.Core;
using System.Collections.Generic;

namespace Privotec.Interface
{
    /// <summary>
    /// 叠加的主标题栏
    /// </summary>
    public class OverlapTitleArgs : ChartEventArgs
    {
        public OverlapTitleArgs(OverlapTitleType overlapTitleType, Security security, List<string> titleMsg, string brushKey)
        {
            this.overlapTitleType = overlapTitleType;
            // This assignment replaces the BadSecurity initializer, so a null argument leaves
            // security null rather than BadSecurity.
            this.security = security;
            this.titleMsg = titleMsg;
            this.brushKey = brushKey;
        }
        public OverlapTitleType overlapTitleType { get; }
        public List<string> titleMsg { get; }
        /// <summary>
        /// 标题颜色Key值
        /// </summary>
        public string brushKey { get; }

        /// <summary>
        /// 证券
        /// </summary>
        public Security security { get; } = Security.BadSecurity;
    }
}
