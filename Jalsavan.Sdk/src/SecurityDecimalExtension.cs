namespace Jalsavan.Sdk
{
    /// <summary>
    /// <see cref="CodeDecimalHelper.GetCodeDecimal"/> as the number boxes call it, on the security itself.
    /// </summary>
    public static class SecurityDecimalExtension
    {
        public static uint GetCodeDecimal(this Privotec.Core.Security security) => CodeDecimalHelper.GetCodeDecimal(security);
    }
}
