namespace Flight.Base
{
    /// <summary>
    /// 主题被修改事件
    /// </summary>
    public class ThemeChangeEventArg
    {
    }
}
