namespace Privotec.Cbas
{
    /// <summary>
    /// The keys pressed for a usage event: modifiers and the key code.
    /// </summary>
    public class CbasKeyInput
    {
        public static CbasKeyInput NoneKey => new CbasKeyInput();

        public bool Ctrl_press { get; set; }

        public bool Shift_press { get; set; }

        public bool Alt_press { get; set; }

        public int Key_value { get; set; }
    }
}
