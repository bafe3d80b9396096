namespace Privotec.Interface
{
    /// <summary>
    /// 可以进行板块管理的
    /// </summary>
    public interface IBlockStockManageOpen
    {
        /// <summary>
        /// 打开管理
        /// </summary>
        void OpenBlockStockManage();
    }
}
