namespace Privotec.Interface
{
    public class PolyLineDataSet
    {
    }
}
