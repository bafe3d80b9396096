/*
 * Plain data holders for web API results: each wrapper pairs a list of items with a success code
 * and message kept as strings, and no class here holds logic.
 */
using System.Collections.Generic;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// One generic envelope serves any list-shaped result, with T fixing the item type of listItem.
    /// </summary>
    public class FutureWebApi<T>
    {
        /// <summary>
        /// Unlike the other wrappers, this list is named listItem and typed List rather than IList.
        /// </summary>
        public List<T> listItem { get; set; }

        public string SUCCESSCODE { get; set; }

        public string SUCCESSMSG { get; set; }
    }

    //期货行情接口返回
    public class FutureTradeItem
    {
        /// <summary>
        /// 合约id
        /// </summary>
        public string CompID { get; set; }

        /// <summary>
        /// 合约名称
        /// </summary>
        public string CompName { get; set; }

        /// <summary>
        /// 期货商标识
        /// </summary>
        public string qsid { get; set; }

        /// <summary>
        /// 交易所代码
        /// </summary>
        public string Counter { get; set; }

        /// <summary>
        /// 交易所唯一标识
        /// </summary>
        public string wtid { get; set; }

        /// <summary>
        /// 1可挂停损单,0 不可挂停损单
        /// </summary>
        public int CanStop { get; set; }

        /// <summary>
        /// 差价指定时间
        /// </summary>
        public string Value5 { get; set; }

        public string ItemInfo { get; set; }

        public string ItemMark { get; set; }
    }
    /// <summary>
    /// Its item class maincontractInfo differs from this name only in letter case.
    /// </summary>
    public class MaincontractInfo
    {
        public IList<maincontractInfo> listitem { get; set; }
        public string successcode { get; set; }
        public string successmsg { get; set; }
    }
    public class maincontractInfo
    {
        public int id { get; set; }
        public string maincontract { get; set; }
        public string maininfo { get; set; }
    }
    public class OptionKindReturn
    {
        public IList<OptionKind> listitem { get; set; }
        public string successcode { get; set; }
        public string successmsg { get; set; }
    }
}
