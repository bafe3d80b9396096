namespace Product.Base
{
    public class FuturesDiyWidgetJsonData
    {
        /// <summary>
        /// 模块Name
        /// </summary>
        public string Name = string.Empty;
        /// <summary>
        /// 模块配置加密后大Json字符串
        /// </summary>
        public string Config { get; set; }
    }
}
