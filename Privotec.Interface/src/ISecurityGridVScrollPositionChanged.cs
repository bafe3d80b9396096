namespace Privotec.Interface
{
    /// <summary>
    /// 表格纵向滚动位置接口 主要用于匹配将多个SecurityGrid组合到一起使用
    /// </summary>
    public interface ISecurityGridVScrollPositionChanged
    {
        //
        // 摘要:
        //     设置滚动条位置。由周边业务驱动调起
        void set_position(int value);

        //
        // 摘要:
        //     表格纵向表头发生变化时触发该方法
        event GridVScrollChanged VScrollChanged;
    }
}
