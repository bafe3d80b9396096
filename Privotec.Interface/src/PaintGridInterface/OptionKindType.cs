namespace Privotec.Interface.PaintGridInterface;

/// <summary>
/// Filter on option kind: calls, puts or both.
/// </summary>
public enum OptionKindType
{
    /// <summary>
    /// 不进行过滤 认购认沽都显示
    /// </summary>
    All,

    /// <summary>
    /// 进行过滤， 仅仅只显示认购
    /// </summary>
    Call,

    /// <summary>
    /// 进行过滤， 仅仅只显示认沽
    /// </summary>
    Put
}
