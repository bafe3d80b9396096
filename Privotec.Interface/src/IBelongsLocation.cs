/*
 * Hands a KeyboardElfResultCastArgs result to the implementer for locating.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 精灵搜索定位
    /// </summary>
    public interface IBelongsLocation
    {
        void DealLocation(KeyboardElfResultCastArgs args);
    }
}
