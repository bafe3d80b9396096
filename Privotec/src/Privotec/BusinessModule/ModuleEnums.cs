
/*
 * Collects shared enums for parse result kinds, chart size, template style, debug command codes
 * and permission levels, plus a stock-list change callback.
 */
namespace Privotec.BusinessModule
{
    public enum AnalysisType
    {
        Unknow, TrendData, JObject, InfoReply, NodeXml, RegexMatch, Financial
    }

    public enum ChartSize
    {
        Small, Big
    }

    public enum TemplateStyle
    {
        Default,NoneTitle,EnalbeBlurry
    }

    public enum ResultType
    {
        /// <summary>
        /// 不用定义也会有一个默认值
        /// </summary>
        Default,
        Error,
        /// <summary>
        /// empty string
        /// </summary>
        Empty,
        /// <summary>
        /// NA,NaN,Null,n/a,大小超出有效范围，未知错误
        /// </summary>
        Abnormal,
        /// <summary>
        /// 正确值
        /// </summary>
        Sucess,
        /// <summary>
        /// 获取失败
        /// </summary>
        Fail
    }

    /// <summary>
    /// The values are explicit and non-contiguous, so a code's number does not follow its
    /// declaration order.
    /// </summary>
    public enum PrivotecDebugCode
    {
        TimeIndex = 1,
        OpenMonitor = 3,
        PassPort  = 4,
        Str = -1
    }

    public enum PermissionLevel
    {
        /// <summary>
        /// The explicit values leave gaps, so casting an int other than 1, 2 or 99 gives an unnamed
        /// value.
        /// </summary>
        Permission1 = 1,Permission2=2,
        Permission99 = 99
    }

    public delegate void stocklist_changed_handler(object e, stocklist_changed_args args);
}
