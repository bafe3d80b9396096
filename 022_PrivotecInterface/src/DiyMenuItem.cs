namespace Privotec.Interface
{
    public class DiyMenuItem
    {
    }
}
