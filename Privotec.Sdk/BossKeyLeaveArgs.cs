namespace Privotec.Sdk
{
    /// <summary>
    /// The boss key was pressed again: show the client again.
    /// </summary>
    public class BossKeyLeaveArgs : EventArgs
    {
    }
}
