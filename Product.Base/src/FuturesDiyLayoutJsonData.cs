/*
 * Plain data classes: a layout holds containers, each holding widgets plus position, size and
 * display settings.
 */
using System.Collections.Generic;
namespace Product.Base
{
    public class FuturesDiyLayoutJsonData
    {
        /// <summary>
        /// Null until assigned; the empty constructor creates no list.
        /// </summary>
        public List<FuturesDiyContainerJsonData> Containers;
        public string LockStatus = string.Empty;

        public FuturesDiyLayoutJsonData()
        {
        }
    }

    public class FuturesDiyContainerJsonData
    {
        public List<FuturesDiyWidgetJsonData> WidgetList;
        public bool ShowSecurityName;
        public string NeedSearch = string.Empty;
        public string Group = string.Empty;
        public string Security = string.Empty;
        /// <summary>
        /// Size and position are text defaulting to empty, so parsers must handle that.
        /// </summary>
        public string ContentHeight = string.Empty;
        public string Width = string.Empty;
        public string Left = string.Empty;
        public string Top = string.Empty;
        public FuturesDiyContainerJsonData()
        {
        }
    }
}
