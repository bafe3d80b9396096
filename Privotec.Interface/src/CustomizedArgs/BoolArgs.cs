/*
 * Chart event arguments carrying a single flag set at construction.
 */
namespace Privotec.Interface.CustomizedArgs
{
    public class BoolArgs : ChartEventArgs
    {
        public bool IsTrue { get; set; }

        public BoolArgs(bool isTrue)
        {
            IsTrue = isTrue;
        }
    }
}
