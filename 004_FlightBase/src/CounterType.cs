namespace Flight.Base
{
    /// <summary>
    /// 柜台类型
    /// </summary>
    public enum CounterType
    {
    }
}
