namespace Privotec.Interface
{
    public interface IMultiStockFullScreenSettable
    {
        /// <summary>
        /// 是否显示边框
        /// </summary>
        bool IsFullScreenBorder { get; set; }

        /// <summary>
        /// 能否在界面显示的时候全屏
        /// </summary>
        bool IsCanFullScreen { get; set; }
    }
}
