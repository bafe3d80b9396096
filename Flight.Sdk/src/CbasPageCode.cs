namespace Flight.Sdk;

/// <summary>
/// Page codes of the usage records (CbasCenter.SendCbas's first argument).
/// </summary>
public enum CbasPageCode
{
    /// <summary>
    /// The position tab of the query panel: the code its product choice sends (QueryOperationWidget).
    /// </summary>
    持仓页 = 24,
}
