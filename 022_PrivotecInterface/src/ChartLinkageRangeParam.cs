namespace Privotec.Interface
{
    public class ChartLinkageRangeParam
    {
    }
}
