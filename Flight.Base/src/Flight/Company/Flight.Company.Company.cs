/*
 * Holds one company record as plain settable properties that satisfy ICompany: identifiers, name,
 * category, an application code, a CompanyType and the counters it owns. Each property reads and
 * writes its backing field directly with no checks, so null, empty or duplicate values pass
 * through unchanged. The constructor sets nothing, so the strings and CounterList start as null
 * and CompanyType starts as Normal, its zero value.
 */
using System.Collections.Generic;

namespace Flight.Company
{
    /// <summary>
    /// 实体类Company 。(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    public class Company : ICompany
    {
        private string _category;
        private string _companyID;
        private string _companyName;
        /// <summary>
        /// Starts null, so callers must assign a list before adding counters; the getter returns
        /// this same list object, so changes made through it affect the company.
        /// </summary>
        private List<Counter> _counterList;
        private string _AppID;
        private CompanyType _companyType;
        public Company()
        {
        }
        /// <summary>
        /// 席位类型
        /// </summary>
        public string Category
        {
            set { _category = value; }
            get { return _category; }
        }
        /// <summary>
        /// 席位ID
        /// </summary>
        public string CompanyID
        {
            set { _companyID = value; }
            get { return _companyID; }
        }
        /// <summary>
        /// 席位名称
        /// </summary>
        public string CompanyName
        {
            set { _companyName = value; }
            get { return _companyName; }
        }

        /// <summary>
        /// 柜台信息
        /// </summary>
        public List<Counter> CounterList
        {
            set { _counterList = value; }
            get { return _counterList; }
        }
        /// <summary>
        /// 软件商代码
        /// </summary>
        public string AppID
        {
            set { _AppID = value; }
            get { return _AppID; }
        }

        public CompanyType CompanyType
        {
            set { _companyType = value; }
            get { return _companyType; }
        }
    }
}
