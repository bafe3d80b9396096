namespace Privotec.Interface
{
    public class RectParameter
    {
    }
}
