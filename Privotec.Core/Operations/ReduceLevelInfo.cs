namespace Privotec.Core.Operations
{
    /// <summary>
    /// What the client kept when it lowered the user's market rights and started again: whether
    /// automatic login was on, to be restored after the next login.
    /// </summary>
    public class ReduceLevelInfo
    {
        public bool isAutoLogin { get; set; }
    }
}
