/*
 * A paint drawing visual whose formatted-text data set can be read and replaced.
 */
namespace Privotec.Interface
{
    public interface IFormattedTextVisual : IPaintDrawingVisual
    {
        FormattedTextDataSet DataParameter { get; set; }
    }
}
