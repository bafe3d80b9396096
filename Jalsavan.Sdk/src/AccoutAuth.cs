namespace Jalsavan.Sdk
{
    public class AccountAuth
    {
        /// <summary>
        /// 0：不支持
        /// 1：支持
        /// </summary>
        public int support;
        /// <summary>
        /// 0：未同意
        /// 1：已同意
        /// </summary>        
        public int agreement;
        /// <summary>
        /// 账户分析ID
        /// </summary>
        public string jobid;
        /// <summary>
        /// Upload and big-data flags. In AuthFlag, isupload is an int and bigdata is a string.
        /// </summary>
        public AuthFlag loadflag;
        /// <summary>
        /// Start and end times are kept as strings; nothing here parses them.
        /// </summary>
        public string starttime;
        public string endtime;
    }
    public class AuthFlag
    {
        /// <summary>
        /// 0：不支持
        /// 1：支持
        /// </summary>
        public int isupload;
        /// <summary>
        /// 0:标准规模
        /// 1：大数据计算
        /// </summary>
        public string bigdata;
        
    }

  
}
