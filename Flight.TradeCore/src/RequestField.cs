namespace Flight.TradeCore
{
    /// <summary>
    /// 请求参数
    /// </summary>
    public class RequestField
    {
        public RequestField()
        {
        }

        /// <summary>
        /// Length and Scale are passed unchanged to the packer's column definition; Scale matters
        /// for the Double type.
        /// </summary>
        public RequestField(string name, object value, ReqFieldType type, int length, int scale)
        {
            Name = name;
            FieldType = type;
            Length = length;
            Scale = scale;
            // Value is converted according to FieldType only when packed; null packs as 0, empty
            // text or an empty byte array.
            Value = value;
        }

        /// <summary>
        /// 字段名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 字段数据类型
        /// </summary>
        public ReqFieldType FieldType { get; set; }

        /// <summary>
        /// 长度
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// 输出格式
        /// </summary>
        public int Scale { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public object Value { get; set; }
    }
}
