/*
 * Holds an IFieldDisplayNumber format that callers can read and replace.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 可以设置格式属性为IFieldDisplayNumber
    /// </summary>
    public interface INumberFieldSettable
    {
        IFieldDisplayNumber NumberField { get; set; }
    }
}
