/*
 * Holds a settable widget group used as a second cast group.
 */
namespace Privotec.Interface
{
    public interface ISecondCastGroup
    {
        /// <summary>
        /// 二次投射组。一系列实现ISecurityCastable接口类组成广播组
        /// </summary>
        WidgetGroup SecondCastGroup
        {
            get;
            set;
        }
    }
}
