namespace Privotec.Cbas
{
    /// <summary>
    /// The mouse input of a usage event.
    /// </summary>
    public class CbasMouseInput
    {
        public static CbasMouseInput NoneMouse => new CbasMouseInput();

        public static CbasMouseInput LeftButtonDown => new CbasMouseInput { Left_value = CbasUserInput.click };

        public CbasUserInput Left_value { get; set; }
    }
}
