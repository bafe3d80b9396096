namespace Privotec.Interface
{
    /// <summary>
    /// 是否关闭处理
    /// </summary>
    /// <param name="IsClose">true:已关闭;false:未关闭</param>
    public delegate void CloseWindowHandle(bool IsClose);
}
