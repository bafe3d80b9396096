/*
 * Plain data holders with no behavior: an access token with its type, a profile and a motto, plus
 * a record of a user's access to an app alias with count, hour limit, first time, access type and
 * tip message.
 */
using System;

namespace Privotec.BusinessModule
{
    public class Access
    {
        public string access_token { get; set; }
        public string token_type { get; set; }

        public Profile profile { get; set; }
        public Motto motto { get; set; }
    }

    public class Motto
    {
        public string content { get; set; }
        public string person { get; set; }
    }

    public class Profile
    {
        public string user_group { get; set; }
        public int sum_days { get; set;}
    }

    public class UserAppAccess
    {
        public Guid UserId { get; set; }

        public string AppAlias { get; set; }

        public int AccessTimes { get; set; }

        public int LimitHours { get; set; }

        public DateTime FirstTime { get; set; }

        public AppAccessType AppAccessType { get; set; }

        public string TipMessage { get; set; }
    }

}
