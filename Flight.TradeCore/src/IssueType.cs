/*
 * Integer constants naming three issue types: Execution, FutureStatus and OptionExec.
 */
namespace Flight.TradeCore
{
    public class IssueType
    {
        public const int Execution = 33101;
        public const int FutureStatus = 33118;
        public const int OptionExec = 33110;
    }
}
