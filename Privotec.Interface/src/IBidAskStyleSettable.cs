/*
 * A single flag picks the order-book layout: true for classic, false for concise.
 */
namespace Privotec.Interface
{
    public interface IBidAskStyleSettable
    {
        /// <summary>
        /// 档位样式经典样式、简洁样式
        /// </summary>
        bool IsClassicStyle { get; set; }
    }
}
