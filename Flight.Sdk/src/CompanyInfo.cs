namespace Flight.Sdk
{
    /// <summary>
    /// Company profile as shown to the user; all fields are plain strings from the server.
    /// </summary>
    public class CompanyInfo
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string CompanyName { get; set; }
        /// <summary>
        /// QSID
        /// </summary>
        public string Qsid { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public string Number { get; set; }
        /// <summary>
        /// Logo
        /// </summary>
        public string Logo { get; set; }
        /// <summary>
        /// 客服电话
        /// </summary>
        public string CustomerPhone { get; set; }
        /// <summary>
        /// 安卓地推
        /// </summary>
        public string AndroidChannel { get; set; }
        /// <summary>
        /// IOS下载地址
        /// </summary>
        public string IosChannel { get; set; }
        /// <summary>
        /// 省份
        /// </summary>
        public string Province { get; set; }
        /// <summary>
        /// 公司名称的拼音
        /// </summary>
        public string CompanyPinyin { get; set; }
        /// <summary>
        /// 公司名称的首字母
        /// </summary>
        public string FirstLetter { get; set; }
        /// <summary>
        /// //直接购买(方式：注册，立即购买，免费试用)
        //免费使用(方式：注册，免费使用)
        //试用账户(方式：试用账户)
        /// </summary>
        public string label { get; set; }
        /// <summary>
        /// 公司简介
        /// </summary>
        public string Description { get; set; }
    }
}
