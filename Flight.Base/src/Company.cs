/*
 * Holds one company record behind the ICompany interface as six get/set properties, each backed by
 * its own private field with no checks or change notice. Nothing is derived here: every property
 * returns exactly what a caller last set, or the type's default (null for the strings and the
 * list) if it was never set.
 */
namespace Flight.Base
{
    using System.Collections.Generic;

    public class Company : ICompany
    {
        private string category;
        private string companyId;
        /// <summary>
        /// Null until set. The property passes the list by reference both ways, so counters added
        /// through CounterList change this instance's list and any other holder of the same list.
        /// </summary>
        private List<Counter> counterList;
        private string appId;
        /// <summary>
        /// Holds the enum's zero value until a caller sets it.
        /// </summary>
        private CompanyType companyType;
        private string companyName;

        public string Category
        {
            get
            {
                return this.category;
            }
            set
            {
                this.category = value;
            }
        }

        public string CompanyID
        {
            get
            {
                return this.companyId;
            }
            set
            {
                this.companyId = value;
            }
        }

        public string CompanyName
        {
            get
            {
                return this.companyName;
            }
            set
            {
                this.companyName = value;
            }
        }

        public List<Counter> CounterList
        {
            get
            {
                return this.counterList;
            }
            set
            {
                this.counterList = value;
            }
        }

        public string AppID
        {
            get
            {
                return this.appId;
            }
            set
            {
                this.appId = value;
            }
        }

        public CompanyType CompanyType
        {
            get
            {
                return this.companyType;
            }
            set
            {
                this.companyType = value;
            }
        }
    }
}
