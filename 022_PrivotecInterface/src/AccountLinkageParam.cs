namespace Privotec.Interface
{
    public class AccountLinkageParam
    {
    }
}
