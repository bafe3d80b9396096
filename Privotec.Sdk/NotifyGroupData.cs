using System.Collections.Generic;

namespace Privotec.Sdk
{
    /// <summary>
    /// The notices kept under one group of the notification centre, newest first.
    /// </summary>
    public class NotifyGroupData
    {
        public int GropuType { get; set; }

        public List<NotifyData> DataList { get; set; } = new List<NotifyData>();
    }
}
