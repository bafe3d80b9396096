namespace Privotec.Core
{
    /// <summary>
    /// The login history of this install: one record per user name that has logged in here, kept
    /// in the order they were added.
    /// </summary>
    public class UserRecordHistory : List<UserRecord>
    {
    }
}
