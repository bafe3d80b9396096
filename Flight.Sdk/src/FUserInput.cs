/*
 * Names user input actions such as click, d_click and roll, plus extra.
 */
namespace Flight.Sdk
{
    public enum FUserInput
    {
        click,
        d_click,
        c_roll,
        roll,
        roll_right,
        extra
    }
}
