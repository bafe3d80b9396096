using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// 期权交易相关接口
    /// </summary>
    public interface ISecurityOptionInterface
    {
        /// <summary>
        /// 最新价（期权专用）
        /// </summary>
        double LatestPrice
        {
            get;
            set;
        }


        /// <summary>
        /// Diy专用接口，商品表格是否开启期权交易
        /// </summary>
        bool IsGridSecurityTradeEnable
        {
            get;
            set;
        }

        /// <summary>
        /// 为商品类型标注类型
        /// </summary>
        /// <param name="securityTypeDic">商品对应类型类型字典</param>
        void SetSecuritiesType(Dictionary<Security, OptionType> securityTypeDic);

    }
}
