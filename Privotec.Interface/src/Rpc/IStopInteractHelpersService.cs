namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// Takes condition order data as a single string, either to create an order or to modify an
    /// existing one.
    /// </summary>
    public interface IStopInteractHelpersService
    {

        /// <summary>
        /// 新建条件单
        /// </summary>
        /// <param name="stopLineInfo"></param>
        void OperateStopOrder(string stopLineInfo);

        /// <summary>
        /// 修改条件单
        /// </summary>
        /// <param name="stopLineInfo"></param>
        void MotifyStopOrder(string stopLineInfo);
    }
}
