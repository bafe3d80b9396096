using System.Collections.Generic;

namespace Flight.Company
{
    /// <summary>
    /// 实体类Company 。(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    public interface ICompany
    {
        /// <summary>
        /// 席位类型
        /// </summary>
        string Category { set; get; }

        /// <summary>
        /// 席位ID
        /// </summary>
        string CompanyID { set; get; }

        /// <summary>
        /// 席位名称
        /// </summary>
        string CompanyName { set; get; }

        /// <summary>
        /// 柜台信息
        /// </summary>
        List<Counter> CounterList { set; get; }

        /// <summary>
        /// 软件商代码
        /// </summary>
        string AppID { set; get; }

        /// <summary>
        /// Unlike the other members, this one has no description. Every member has a public setter,
        /// so any holder of the interface can change the seat data.
        /// </summary>
        CompanyType CompanyType { set; get; }
    }
}
