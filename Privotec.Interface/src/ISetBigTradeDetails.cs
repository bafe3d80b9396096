/*
 * Holds one readable and settable flag for big trade mode.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 期货大单上报 设置是否开启大单榜
    /// </summary>
    public interface ISetBigTradeDetails
    {
        bool IsBigTradeMode
        {
            get;
            set;
        }
    }
}
