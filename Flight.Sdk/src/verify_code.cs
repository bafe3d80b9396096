/*
 * Result codes of a verification: negatives are failures, zero and above succeed, positives naming
 * the kind of user accepted.
 */
namespace Flight.Sdk
{
    internal enum verify_code
    {
        not_allow_cur_client_version = -3,
        fail_reach_upper_limit = -2,
        fail = -1,
        ok = 0,
        ok_user_not_registered = 1,
        ok_internal_user = 2,
        ok_test_user = 3
    }
}
