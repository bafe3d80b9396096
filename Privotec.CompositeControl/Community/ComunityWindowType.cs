using System.ComponentModel;

namespace Privotec.CompositeControl.Community
{
    /// <summary>
    /// How the community window opens a page; the description is the mode handed to the window.
    /// </summary>
    public enum ComunityWindowType
    {
        /// <summary>
        /// 发帖
        /// </summary>
        [Description("TieziPostMode")]
        TieziPostMode,
    }
}
