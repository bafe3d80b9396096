/*
 * String keys for period memory; each constant equals its own name.
 */
namespace Privotec.Interface
{
    public static class PeriodMemKeyConst
    {
        public const string CSISI_UP = "CSISI_UP";
        public const string CSISI_DOWN = "CSISI_DOWN";
    }
}
