namespace Flight.Base;

/// <summary>
/// Usage-report regions: the number CbasCenter.SendCbas takes first, named by screen.
/// </summary>
public enum RegionType
{
    /// <summary>
    /// 条件单 (the conditional-order window reports under 4096 too)
    /// </summary>
    条件单 = 4096,
}
