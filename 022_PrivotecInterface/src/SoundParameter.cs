namespace Privotec.Interface
{
    public class SoundParameter
    {
    }
}
