/*
 * Names kinds of user input device, with none for no device.
 */
namespace Flight.Sdk
{
    public enum FInputDevice
    {
        mouse,
        keyboard,
        touch_pad,
        none
    }
}
