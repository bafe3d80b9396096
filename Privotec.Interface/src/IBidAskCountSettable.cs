/*
 * Exposes the order-book level count as a plain int, with no range enforced here.
 */
namespace Privotec.Interface
{
    public interface IBidAskCountSettable
    {
        /// <summary>
        /// 盘口档位数bidaskcount
        /// </summary>
        int BidAskCount { get; set; }
    }
}
