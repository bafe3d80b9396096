/*
 * Keeps one process-wide static list of ICompany entries, which is null until assigned, plus three
 * fixed company identifier strings.
 */
using System.Collections.Generic;

namespace Flight.Company
{
    public class CompanyCollection
    {
        public const string MoNiContestId = "MoNiContest";
        public const string MoNiId = "MoNiSDK";
        public const string SimNowId = "SNqh";
        public static List<ICompany> Companies { get; set; }
    }
}
