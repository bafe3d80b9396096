using System.Collections.Generic;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// 对于 wrapper_function的一种数据传递方式.
    /// 重写可能会很长，使用一个类可以使用新类型.
    /// </summary>
    public class PassToFunction
    {
        /// <summary>
        /// funtion的type.
        /// </summary>
        public Function function { get; set; }

        /// <summary>
        /// May be null. Handlers must check it before reading any key.
        /// </summary>
        public Dictionary<ParamName, object> extra_data { get; set; }
    }
}
