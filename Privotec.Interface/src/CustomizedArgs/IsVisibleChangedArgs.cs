/*
 * Chart event arguments carrying a visibility flag in a public field set by the constructor.
 */
namespace Privotec.Interface.CustomizedArgs
{
    public class IsVisibleChangedArgs : ChartEventArgs
    {
        public bool IsVisible;
        public IsVisibleChangedArgs(bool isVisible)
        {
            this.IsVisible = isVisible;
        }
    }
}
