namespace Flight.Base
{
    using System;

    /// <summary>
    /// 委托信息
    /// </summary>
    public class OrderInfo
    {
        public string ConfirmID { get; set; }

        public DateTime OrderTime { get; set; }
    }
}
