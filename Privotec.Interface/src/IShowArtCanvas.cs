/*
 * Sets whether ArtCanvas is shown and sets its height as a double value.
 */
namespace Privotec.Interface
{
    public interface IShowArtCanvas
    {
        /// <summary>
        /// 询问要不要显示ArtCanvas
        /// </summary>
        bool isShowArtCanvas { get; set; }

        void SetArtCanvasHeight( double Height );
    }
}
