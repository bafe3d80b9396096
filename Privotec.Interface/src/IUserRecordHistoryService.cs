/*
 * Stores user records: lookup by the entered user name, update, and save to a path. It also
 * returns the auth-center token and an account string pair.
 */
using Flight.Base;
using Privotec.Core;
using System;

namespace Privotec.Interface
{
    public interface IUserRecordHistoryService
    {
        UserRecord FindUserhistoryRecord(string InputedUserName);
        void UpdateUser(UserRecord record);
        void Save(string Path);

        //顶级权限中心登录的token信息
        AuthCenterTokenModel GetAuthToken();

        Tuple<string, string> GetAccountInfo();
    }
}
