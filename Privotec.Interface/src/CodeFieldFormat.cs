namespace Privotec.Interface
{
    /// <summary>
    /// Format of a code field value.
    /// </summary>
    public enum CodeFieldFormat
    {
        CodeDouble, //小数
        CodeString, //字符串
        CodeDataTimeyyyyMMdd, //年月日
        CodeDataTimeyyyyMMddmm //年月日时分
    }
}
