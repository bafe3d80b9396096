/*
 * One field of a gateway request: its numeric code, the type its value is sent as, and the value,
 * which ServiceCall.ParseReuestParams writes into a native session.
 */
namespace Flight.TradeCore.Fix
{
    /// <summary>
    /// 顶点接口请求字典字段
    /// </summary>
    public class FixRequestField
    {
        public FixRequestField() { }

        /// <summary>
        /// The value argument comes before the type argument, unlike the order of the properties.
        /// </summary>
        public FixRequestField(int functionCode, object value, FixReqFieldType type)
        {
            FunctionCode = functionCode;
            FieldType = type;
            Value = value;
        }
        /// <summary>
        /// 字段编号
        /// </summary>
        public int FunctionCode { get; set; }
        /// <summary>
        /// 字段值类型
        /// </summary>
        public FixReqFieldType FieldType { get; set; }
        /// <summary>
        /// 字段值
        /// </summary>
        public object Value { get; set; }
    }
}
