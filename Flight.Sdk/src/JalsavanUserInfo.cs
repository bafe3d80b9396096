/*
 * Holds three string properties describing a user, with no behaviour of its own.
 */
namespace Flight.Sdk
{
    public class JalsavanUserInfo
    {
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string UserAccount { get; set; }

    }
}
