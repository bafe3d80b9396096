/*
 * Enums that describe warnings. They give the condition checked, how often a warning fires, where
 * it was created, how it alerts, the operation applied, the page and tab that show it, its status,
 * and whether it is local, cloud or both. Most are protobuf-net contracts whose members carry
 * ProtoEnum names equal to their identifiers; WarnOperationType has no contract attribute.
 */
using ProtoBuf;
namespace Privotec.Interface
{
    /// <summary>
    /// Members take implicit values, so GJSZ through ZXGG are 0 to 6, one less than the number in
    /// each comment. Protobuf-net writes enums as these integers, so inserting a member shifts
    /// every later stored value.
    /// </summary>
    [ProtoBuf.ProtoContract()]
    public enum WarnCondType
    {
        //国际实值|1|USD|上破国际实值后提示一次
        [ProtoBuf.ProtoEnum(Name = "GJSZ")]
        GJSZ,
        //国际虚值|2|USD|下破国际虚值后提示一次
        [ProtoBuf.ProtoEnum(Name = "GJXD")]
        GJXD,
        //人民币涨幅|3|CNY|上破人民币涨幅后提示
        [ProtoBuf.ProtoEnum(Name = "RZF")]
        RZF,
        //人民币跌幅|4|CNY|下破人民币跌幅后提示
        [ProtoBuf.ProtoEnum(Name = "RDF")]
        RDF,
        //开盘涨幅|5|CNY|上破开盘涨幅后提示
        [ProtoBuf.ProtoEnum(Name = "KSZF")]
        KSZF,
        //开盘跌幅|6|CNY|下破开盘跌幅后提示
        [ProtoBuf.ProtoEnum(Name = "KSDF")]
        KSDF,
        //自选股涨跌|7|USD/CNY|上下破自选股涨跌幅后提示一次
        [ProtoBuf.ProtoEnum(Name = "ZXGG")]
        ZXGG,
        /// <summary>
        /// Indicator takes 7, right after ZXGG, and ErrorNull takes 8.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "Indicator")]
        Indicator,
        [ProtoBuf.ProtoEnum(Name = "ErrorNull")]
        ErrorNull,
        /// <summary>
        /// JHJJYJ takes 9. The Errorfalse variants that follow run from GJSZErrorfalse at 10 to
        /// KSErrorfalse at 14, and there is no KSZF counterpart among them.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "JHJJYJ")]
        JHJJYJ,

        /*国际实值设置*/
        //国际实值|1|USD|上破国际实值后提示一次
        [ProtoBuf.ProtoEnum(Name = "GJSZErrorfalse")]
        GJSZErrorfalse,
        //国际虚值|2|USD|下破国际虚值后提示一次
        [ProtoBuf.ProtoEnum(Name = "GJXDErrorfalse")]
        GJXDErrorfalse,
        //人民币涨幅|3|CNY|上破人民币涨幅后提示
        [ProtoBuf.ProtoEnum(Name = "RZFErrorfalse")]
        RZFErrorfalse,
        //人民币跌幅|4|CNY|下破人民币跌幅后提示
        [ProtoBuf.ProtoEnum(Name = "RDFErrorfalse")]
        RDFErrorfalse,
        //开盘跌幅|6|CNY|下破开盘跌幅后提示
        [ProtoBuf.ProtoEnum(Name = "KSErrorfalse")]
        KSErrorfalse,
        /// <summary>
        /// ZeroError is 15 and UnNormal is 16. WarnMode also has an UnNormal member, but the two
        /// enums are separate types and their values differ.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "ZeroError")]
        ZeroError,
        [ProtoBuf.ProtoEnum(Name = "UnNormal")]
        UnNormal

    }

    /// <summary>
    /// 触发频率
    /// </summary>
    [ProtoBuf.ProtoContract()]
    public enum WarnFrequency
    {
        //一次触发，根据本地预警管理中细节-处理方式选择触发后是否删除本条预警（若选择删除预警，不符合触发条件后，将再次触发。若不删除本条预警也不关闭预警，触发后右键手动关闭预警后，不符合触发条件后，将再次预警）
        [ProtoBuf.ProtoEnum(Name = "OnceAndDelete")]
        OnceAndDelete,
        //一次触发，右键手动关闭预警后，再次符合触发条件将再次触发
        [ProtoBuf.ProtoEnum(Name = "OnceAndClose")]
        OnceAndClose,
        //每日每品种最多一次触发
        [ProtoBuf.ProtoEnum(Name = "OncePerDay")]
        OncePerDay,
        //不限次数触发
        [ProtoBuf.ProtoEnum(Name = "NoLimit")]
        NoLimit

    }

    /// <summary>
    /// 触发来源
    /// </summary>
    [ProtoBuf.ProtoContract()]
    public enum WarnFromType
    {
        /// <summary>
        /// 股票板块操作-右键给品种添加预警
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "ManualClick")]
        ManualClick,
        /// <summary>
        /// 预警列表-右键点击预警项添加预警
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "WarnTrigger")]
        WarnTrigger,
        /// <summary>
        /// 右键添加预警
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "AddWarn")]
        AddWarn

    }

    /// <summary>
    /// 触发方式
    /// </summary>
    [ProtoBuf.ProtoContract()]
    public enum WarnMode
    {
        /// <summary>
        /// Alert modes take the values 0 to 4 in order. There is no Flags attribute, so each value
        /// names exactly one mode.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "MessageTip")]
        MessageTip,
        [ProtoBuf.ProtoEnum(Name = "Voice")]
        Voice,
        [ProtoBuf.ProtoEnum(Name = "Phone")]
        Phone,
        [ProtoBuf.ProtoEnum(Name = "Always")]
        Always,
        [ProtoBuf.ProtoEnum(Name = "UnNormal")]
        UnNormal, /*异常类预警不需要提醒设置默认是false*/

    }

    /// <summary>
    /// 操作类型
    /// </summary>
    public enum WarnOperationType
    {
        /// <summary>
        /// ON is 0 and UPDATE is 4. Unlike its neighbours, this enum has no ProtoContract.
        /// </summary>
        ON,
        OFF,
        DELETE,
        ADD,
        UPDATE,

    }

    /// <summary>
    /// 预警页面
    /// </summary>
    [ProtoBuf.ProtoContract()]
    public enum WarnPage
    {
        /// <summary>
        /// 云端预警页
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "CloudPage")]
        CloudPage,
        /// <summary>
        /// 本地预警页
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "LocalPage")]
        LocalPage,

    }

    /// <summary>
    /// Warning status: Open is 0, Close is 1 and Deleted is 2.
    /// </summary>
    [ProtoBuf.ProtoContract()]
    public enum WarnStatus
    {
        [ProtoBuf.ProtoEnum(Name = "Open")]
        Open,
        [ProtoBuf.ProtoEnum(Name = "Close")]
        Close,
        [ProtoBuf.ProtoEnum(Name = "Deleted")]
        Deleted

    }

    /// <summary>
    /// Two warning tabs: WarnDataTab is 0 and WarnResultTab is 1.
    /// </summary>
    [ProtoBuf.ProtoContract()]
    public enum WarnTab
    {
        [ProtoBuf.ProtoEnum(Name = "WarnDataTab")]
        WarnDataTab,
        [ProtoBuf.ProtoEnum(Name = "WarnResultTab")]
        WarnResultTab,

    }

    /// <summary>
    /// 预警类型
    /// Local-本地预警
    /// Cloud-云端预警
    /// All-本地预警与云端预警
    /// </summary>
    [ProtoBuf.ProtoContract()]
    public enum WarnType
    {
        /// <summary>
        /// Local is 0, Cloud is 1 and All is 2. AlertCenter below is an alias of All, so it is also
        /// written as 2.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "Local")]
        Local,
        [ProtoBuf.ProtoEnum(Name = "Cloud")]
        Cloud,
        [ProtoBuf.ProtoEnum(Name = "All")]
        All,

        // Callers' names for the members above.
        AlertCenter = All
    }
}
