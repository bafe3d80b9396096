namespace Privotec.Interface
{
    /// <summary>
    /// 当成双击响应事件后返回true,否则返回false
    /// </summary>
    /// <param name="sender"></param>
    public delegate bool PrivotecDoubleClickHandler(object sender, string action);
}
