namespace Privotec.Interface
{
    public class CandleColumnLineParameter
    {
    }
}
