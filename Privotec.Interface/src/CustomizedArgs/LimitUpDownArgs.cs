/*
 * Chart event arguments with two flags, IsSet and IsReplot, both defaulting to false.
 */
namespace Privotec.Interface.CustomizedArgs
{
    public class LimitUpDownArgs : ChartEventArgs
    {
        public bool IsSet { get; set; }
        public bool IsReplot { get; set; }
    }
}
