/*
 * Keyboard setting that adds a Hands count, which starts at 1.
 */
namespace Privotec.Interface
{
    public class SpecifiedQuantity : KeyboardConfig
    {
        public int Hands { get; set; } = 1;
    }
}
