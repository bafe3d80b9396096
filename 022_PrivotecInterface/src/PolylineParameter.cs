namespace Privotec.Interface
{
    public class PolylineParameter
    {
    }
}
