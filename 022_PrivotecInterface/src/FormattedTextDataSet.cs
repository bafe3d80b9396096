namespace Privotec.Interface
{
    public class FormattedTextDataSet
    {
    }
}
