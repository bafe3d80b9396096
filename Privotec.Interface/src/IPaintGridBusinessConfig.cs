/*
 * Holds the PaintGridConfig of the current security, readable and settable.
 */
using Privotec.Core;

namespace Privotec.Interface
{
    public interface IPaintGridBusinessConfig
    {
        /// <summary>
        /// 维护当前商品所有的配色信息
        /// </summary>
        PaintGridConfig CurrentSecurityGridConfig
        {
            get;
            set;
        }
    }
}
