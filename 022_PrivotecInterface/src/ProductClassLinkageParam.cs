namespace Privotec.Interface
{
    public class ProductClassLinkageParam
    {
    }
}
