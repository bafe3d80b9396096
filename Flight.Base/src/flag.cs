namespace Flight.Base
{
    /// <summary>
    /// flag元素对应的.NET类
    /// </summary>
    public class flag
    {
    }
}
