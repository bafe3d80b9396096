/*
 * Entry point that hands the drawing tool its host services and passes it the product name and
 * version.
 */
namespace Drawing.Abstraction.DrawLineToolInterface
{
    public interface IDrawLineToolInit
    {
        void InitDrawLineTool(IDrawLineTool drawLineTool);

        void SetProductInfo(string productName, string version);
    }
}
