/*
 * Generic response envelope: a list of payload items plus a status code and message, both kept as
 * strings.
 */
using System.Collections.Generic;

namespace Flight.Sdk
{
    /// <summary>
    /// 后台返回的数据格式
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class WebResult<T>
    {
        public List<T> data { get; set; }
        public string code { get; set; }
        public string msg { get; set; }
    }
}
