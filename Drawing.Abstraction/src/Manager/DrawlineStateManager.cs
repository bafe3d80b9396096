/*
 * Eagerly created singleton holding drawing-line state: whether drawing is open (false at start),
 * whether it is fixed (true at start), and one replaceable callback for the auto checkbox.
 */
namespace Drawing.Abstraction.Manager
{
    public class DrawlineStateManager
    {
        private static DrawlineStateManager _DrawlineInstance = new DrawlineStateManager();

        public delegate void AutoCheckBoxChecked(bool isChecked);

        public AutoCheckBoxChecked OnAutoCheckBoxChecked { get; set; }

        private DrawlineStateManager()
        {
        }

        public static DrawlineStateManager GetInstance()
        {
            return _DrawlineInstance;
        }

        public bool IsOpenDrawLine { get; set; }

        public bool IsFixed { get; set; } = true;
    }
}
