using System;

namespace Privotec.Interface
{
    /// <summary>
    /// Raises true when a new saved flash item is present.
    /// </summary>
    public interface IExpressNews
    {
        /// <summary>
        /// true 有最新保存快讯
        /// false 无最新保存快讯
        /// </summary>
        event Action<bool> HaveLatestNews;
    }
}
