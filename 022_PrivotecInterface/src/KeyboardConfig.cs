namespace Privotec.Interface
{
    public class KeyboardConfig
    {
    }
}
