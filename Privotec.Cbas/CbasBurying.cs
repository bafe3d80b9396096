namespace Privotec.Cbas
{
    /// <summary>
    /// The kind of a usage event (tracking point type).
    /// </summary>
    public enum CbasBurying
    {
        None,
        Normal,
        Bury,
        Exposure,
        ExpoBtnClick,
        Performance,
        FunctionClick,
        FunctionSelect,
        CommonClick,
        Pv,
        Status,
        Block,
        Enter,
        Default,
        Alway,
        besh,
    }
}
