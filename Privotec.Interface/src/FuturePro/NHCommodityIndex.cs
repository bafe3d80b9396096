using System.Collections.Generic;

namespace Privotec.Interface.FuturePro
{
    /// <summary>
    /// 南华指数 on 2016/11/21.
    /// </summary>
    public class NHCommodityIndex
    {
        /// <summary>
        /// 南华商品指数
        /// </summary> 
        public static readonly string NHCI = "NHCI";

        /// <summary>
        /// 南华工业品指数
        /// </summary>
        public static readonly string NHPMI = "NHPMI";

        /// <summary>
        /// 南华农产品指数
        /// </summary>
        public static readonly string NHFI = "NHFI";

        /// <summary>
        /// 南华能化指数
        /// </summary>
        public static readonly string NHECI = "NHECI";

        /// <summary>
        /// 南华金属现货指数
        /// </summary>
        public static readonly string NHII = "NHII";

        /// <summary>
        /// 南华金属指数
        /// </summary>
        public static readonly string NHMI = "NHMI";

        /// <summary>
        /// 南华非金属指数
        /// </summary>
        public static readonly string NHNFI = "NHNFI";

        /// <summary>
        /// 南华农产品指数
        /// </summary>
        public static readonly string NHAI = "NHAI";

        /// <summary>
        /// 南华指数code集合
        /// </summary>
        public static HashSet<string> AllNHIndexCodes = new HashSet<string>()
            {
                NHCI, NHPMI, NHFI, NHECI, NHII, NHMI, NHNFI, NHAI
            };
    }
}
