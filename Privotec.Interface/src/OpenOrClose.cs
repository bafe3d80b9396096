using System.ComponentModel;

namespace Privotec.Interface
{
    public enum OpenOrClose
    {
        /// <summary>
        /// None shows as empty, and Auto lets the system choose between opening and closing.
        /// </summary>
        [Description("空")] None,
        [Description("自动")] Auto,
        [Description("开仓")] Open,
        [Description("平仓")] Close,

        // Names callers use that match no member above.
        LimitOpen,
        PartOpen
    }
}
