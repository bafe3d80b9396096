/*
 * Carries the new column definitions as one string, plus the sender's hash code.
 */
namespace Flight.Base
{
    /// <summary>
    /// 表格列头被修改事件参数
    /// </summary>
    public class GridHeaderChangedEventArg
    {
        public string ColumnDefinitionsString { get; set; }
        public int SenderHashCode { get; set; }
    }
}
